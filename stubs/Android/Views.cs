// Stand-in for Android.Views, Android.Widget, Android.Webkit and Android.Telephony: a view tree
// that FindViewById searches, with no screen; what a device would show is printed.
using System;
using System.Collections.Generic;
using System.IO;
using Android.Content;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4 }

    [Flags]
    public enum GravityFlags { CenterHorizontal = 1, Bottom = 80 }

    public class View
    {
        public View(Context context) { }

        public int Id { get; set; }
        public ViewStates Visibility { get; set; }

        /// <summary>The name of its id in the app's Resource.Id, from the layout.</summary>
        internal string Name;
        internal ViewGroup Parent;

        /// <summary>Whether it is on the screen: it and the views that hold it are visible.</summary>
        internal bool Shown
        {
            get { return Visibility == ViewStates.Visible && (Parent == null || Parent.Shown); }
        }

        public event EventHandler Touch;
        public event EventHandler Click;

        /// <summary>
        /// Delivers a touch to the view, as the touchscreen would: a press and a release, each a
        /// motion event for the Touch handlers; a view with none of them takes it as a click.
        /// </summary>
        public void DispatchTouchEvent()
        {
            if (Touch != null)
            {
                Touch(this, EventArgs.Empty);
                Touch(this, EventArgs.Empty);
            }
            else
                Click?.Invoke(this, EventArgs.Empty);
        }

        internal virtual View Find(int id)
        {
            return Id == id ? this : null;
        }

        /// <summary>Prints the view, and the views it holds indented below it, a line each.</summary>
        internal virtual void Print(TextWriter writer, string indent)
        {
            writer.WriteLine(indent + this);
        }

        public override string ToString()
        {
            return string.Format("{0} ({1})", Name ?? GetType().Name, Visibility);
        }
    }

    public class ViewGroup : View
    {
        readonly List<View> _children = new List<View>();

        public ViewGroup(Context context) : base(context) { }

        public void AddView(View child)
        {
            _children.Add(child);
            if (child != null)
                child.Parent = this;
        }

        internal override View Find(int id)
        {
            if (Id == id)
                return this;
            foreach (var child in _children)
            {
                var found = child?.Find(id);
                if (found != null)
                    return found;
            }
            return null;
        }

        internal override void Print(TextWriter writer, string indent)
        {
            base.Print(writer, indent);
            foreach (var child in _children)
                child?.Print(writer, indent + "  ");
        }
    }

    namespace InputMethods
    {
        class Namespace { }
    }
}

namespace Android.Widget
{
    using Android.Views;

    public enum Orientation { Horizontal, Vertical }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }
        public Orientation Orientation { get; set; }
        public void SetGravity(GravityFlags gravity) { }
    }

    public class TextView : View
    {
        public TextView(Context context) : base(context) { }
        public string Text { get; set; }

        public override string ToString()
        {
            return string.Format("{0} \"{1}\"", base.ToString(), Text);
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }
    }
}

namespace Android.Webkit
{
    public class WebView : Android.Views.View
    {
        string _url;

        public WebView(Context context) : base(context) { }

        public void LoadUrl(string url)
        {
            _url = url;
            Console.WriteLine("[android] WebView loads {0}", url);
        }

        public void Reload()
        {
            Console.WriteLine("[android] WebView reloads {0}", _url);
        }
    }
}

namespace Android.Telephony
{
    public class TelephonyManager
    {
        /// <summary>This machine's id.</summary>
        public string DeviceId
        {
            get { return File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName; }
        }
    }
}
