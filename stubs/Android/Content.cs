// Stand-in for Android.Content, Android.Content.PM, Android.Content.Res, Android.OS and Android.Net.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Android.Content
{
    public class Context
    {
        public const string TelephonyService = "phone";
    }

    public class Intent
    {
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ExtraEmail = "android.intent.extra.EMAIL";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";

        readonly string _action;
        readonly Android.Net.Uri _data;
        string _type;
        readonly Dictionary<string, string> _extras = new Dictionary<string, string>();

        public Intent(string action) { _action = action; }
        public Intent(string action, Android.Net.Uri data) { _action = action; _data = data; }

        public void PutExtra(string name, string value) { _extras[name] = value; }
        /// <summary>
        /// An array extra is kept as one comma-joined string here, whereas Android's Intent stores
        /// the array itself.
        /// </summary>
        public void PutExtra(string name, string[] value) { _extras[name] = string.Join(",", value); }
        public void SetType(string type) { _type = type; }

        /// <summary>
        /// Android's Intent prints a short summary that notes only that extras exist, while this
        /// stub lists every extra with its value.
        /// </summary>
        public override string ToString()
        {
            return string.Format("action={0} data={1} type={2} extras={{{3}}}", _action, _data, _type,
                string.Join(", ", _extras.Select(e => e.Key + "=" + e.Value)));
        }
    }
}

namespace Android.Content.PM
{
    public enum LaunchMode { SingleInstance = 3 }
    public enum ScreenOrientation { Landscape = 0 }
    [Flags]
    public enum ConfigChanges { Keyboard = 0x10, KeyboardHidden = 0x20, Orientation = 0x80, ScreenSize = 0x400 }
}

namespace Android.Content.Res
{
    public class Resources
    {
        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();
    }
}

namespace Android.Util
{
    /// <summary>
    /// The stand-in screen: 1280x720, or the size that ANDROID_DISPLAY_SIZE gives (e.g. 1920x1080).
    /// </summary>
    public class DisplayMetrics
    {
        public int WidthPixels { get; }
        public int HeightPixels { get; }

        public DisplayMetrics()
        {
            var size = (Environment.GetEnvironmentVariable("ANDROID_DISPLAY_SIZE") ?? "1280x720").Split('x');
            WidthPixels = int.Parse(size[0]);
            HeightPixels = int.Parse(size[1]);
        }
    }
}

namespace Android.OS
{
    public class Bundle { }
}

namespace Android.Net
{
    public class Uri
    {
        readonly string _text;
        Uri(string text) { _text = text; }
        public static Uri Parse(string text) { return new Uri(text); }
        public override string ToString() { return _text; }
    }
}

namespace Android.Runtime
{
    class Namespace { }
}
