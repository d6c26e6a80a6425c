/*
 * Moves objects to and from XML with XmlSerializer. Save writes to the application's isolated
 * storage, and Load reads a file shipped with the game from the Levels folder. LoadFromStorage
 * reads a saved LevelManager back from isolated storage regardless of T.
 */
using System.IO;
using System.Xml.Serialization;
using System.IO.IsolatedStorage;
using LodeRunner.Managers;
using Microsoft.Xna.Framework;
using Utilities.Sprites;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Utilities.MapHandling;

namespace Utilities.Managers
{
    public class XmlManager<T>
    {

        static object _lock= new object();


        /// <summary>
        /// FileMode.Create overwrites an existing file, and the runtime type of data is what gets
        /// serialized. Any failure is swallowed, so nothing is reported.
        /// </summary>
        public static void Save(string path, T data)
        {
           

            try
            {

                using (IsolatedStorageFile isoStore = IsolatedStorageFile.GetUserStoreForApplication())
                using (IsolatedStorageFileStream stream = new IsolatedStorageFileStream(path, FileMode.Create, isoStore))
                {


                    XmlSerializer serializer = new XmlSerializer(data.GetType());
                    serializer.Serialize(stream, data);
                }

            }
            catch
            {

            }
        }


        public static T Load(string path)
        {
            // Example: "level1.xml" is opened as "Levels/level1.xml". Errors here reach the
            // caller.
            path = "Levels/" + path;
                StreamReader reader = new StreamReader(TitleContainer.OpenStream(path));
                XmlSerializer serializer = new XmlSerializer(typeof(T));
                T tmp = (T)serializer.Deserialize(reader);

            reader.Close();
            return tmp;
        }

        internal static LevelManager LoadFromStorage(string path)
        {

            try
            {
                using (IsolatedStorageFile isoStore = IsolatedStorageFile.GetUserStoreForApplication())
                using (IsolatedStorageFileStream stream = new IsolatedStorageFileStream(path, FileMode.Open, isoStore))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(LevelManager));
                    return (LevelManager)serializer.Deserialize(stream);
                }
            }
            catch
            {
                // A missing or unreadable file gives null rather than an exception.
                return null;
            }
        }
    }
}
