// Stand-in for Android.App: the activity lifecycle that the Android host runs, played here by
// ActivityHost on a desktop.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Views;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool AlwaysRetainTaskState { get; set; }
        public LaunchMode LaunchMode { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    public class Activity : Context
    {
        View _content;

        public Resources Resources { get; } = new Resources();

        protected virtual void OnCreate(Bundle bundle) { }
        protected virtual void OnStart() { }
        protected virtual void OnRestart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }

        internal void Create() { OnCreate(null); }

        internal void Finish()
        {
            OnPause();
            OnStop();
            OnDestroy();
        }

        /// <summary>
        /// As on a device: this activity pauses and stops, the new one is created and shown. With no
        /// screen for its widgets it is printed, and the user's actions on its views are read from
        /// the console until "back" or the end of input; then it finishes, and this one restarts and
        /// resumes.
        /// </summary>
        public void StartActivity(Type type)
        {
            OnPause();
            OnStop();
            var other = (Activity)Activator.CreateInstance(type);
            other.Create();
            other.OnStart();
            other.OnResume();
            Console.WriteLine("[android] shows {0} (touch NAME, type NAME TEXT, back):", type.Name);
            other._content?.Print(Console.Out, "  ");
            string line;
            while ((line = Console.In.ReadLine()) != null && line.Trim() != "back")
            {
                other.Use(line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries));
                other._content?.Print(Console.Out, "  ");
            }
            other.Finish();
            OnRestart();
            OnStart();
            OnResume();
        }

        /// <summary>
        /// A user's action on a view on the screen, named by its Resource.Id field: "touch NAME", or
        /// "type NAME TEXT" into an EditText.
        /// </summary>
        void Use(string[] words)
        {
            var field = words.Length > 1 ? ResourceType("Id").GetField(words[1]) : null;
            var view = field == null ? null : FindViewById<View>((int)field.GetRawConstantValue());
            if (view != null && view.Shown && words[0] == "touch")
                view.DispatchTouchEvent();
            else if (view is Android.Widget.EditText && view.Shown && words[0] == "type")
                ((Android.Widget.EditText)view).Text = words.Length > 2 ? words[2] : "";
            else
                Console.WriteLine("[android] no such view on the screen, or no such action");
        }

        public void StartActivity(Intent intent)
        {
            Console.WriteLine("[android] start activity: {0}", intent);
        }

        public virtual void SetContentView(View view)
        {
            _content = view;
        }

        /// <summary>
        /// Inflates Resources/layout/NAME.axml, NAME being the Resource.Layout field with this id.
        /// </summary>
        public void SetContentView(int layoutResId)
        {
            var layouts = ResourceType("Layout");
            string name = layouts.GetFields().First(f => (int)f.GetRawConstantValue() == layoutResId).Name;
            var path = Path.Combine(AppContext.BaseDirectory, "Resources", "layout", name + ".axml");
            SetContentView(Inflate(XElement.Load(path)));
        }

        public T FindViewById<T>(int id) where T : View
        {
            return _content == null ? null : _content.Find(id) as T;
        }

        public object GetSystemService(string name)
        {
            if (name == TelephonyService)
                return new Android.Telephony.TelephonyManager();
            return null;
        }

        Type ResourceType(string kind)
        {
            var resource = GetType().Assembly.GetTypes().First(t => t.Name == "Resource" && t.DeclaringType == null);
            return resource.GetNestedType(kind);
        }

        View Inflate(XElement element)
        {
            XNamespace android = "http://schemas.android.com/apk/res/android";
            var type = typeof(View).Assembly.GetTypes().FirstOrDefault(t => t.Name == element.Name.LocalName && typeof(View).IsAssignableFrom(t));
            var view = (View)Activator.CreateInstance(type ?? typeof(View), this);
            var id = (string)element.Attribute(android + "id");
            if (id != null)
            {
                view.Name = id.Substring(id.IndexOf('/') + 1);
                view.Id = (int)ResourceType("Id").GetField(view.Name).GetRawConstantValue();
            }
            var visibility = (string)element.Attribute(android + "visibility");
            if (visibility != null)
                view.Visibility = (ViewStates)Enum.Parse(typeof(ViewStates), visibility, true);
            var text = (string)element.Attribute(android + "text");
            if (text != null && view is Android.Widget.TextView)
                ((Android.Widget.TextView)view).Text = text;
            foreach (var child in element.Elements())
                ((ViewGroup)view).AddView(Inflate(child));
            return view;
        }
    }

    /// <summary>
    /// Plays the Android host's part: starts the activity marked MainLauncher. Its OnCreate runs the
    /// game, which returns only when the game exits; then the activity pauses, stops and is destroyed.
    /// </summary>
    public static class ActivityHost
    {
        public static Activity Current { get; private set; }

        public static void Run(Assembly app)
        {
            var main = app.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            Current = (Activity)Activator.CreateInstance(main);
            Current.Create();
            Current.Finish();
        }
    }
}
