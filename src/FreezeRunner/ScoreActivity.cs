using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Webkit;
using Android.Telephony;
using LodeRunner;
using LodeRunner.Managers;

namespace FreezeRunner
{
    [Activity(Label = "ScoreActivity")]
    public class ScoreActivity : Activity
    {
        string uuid;
        string userName;


        /// <summary>
        /// Reads the device id once per activity creation; it becomes the user key in the score
        /// URL. Reading DeviceId needs the phone-state permission.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            TelephonyManager telephonyManager = (TelephonyManager)GetSystemService(TelephonyService);
            uuid = telephonyManager.DeviceId;
            userName = System.Environment.UserName;
            ShowScores();
        }

        /// <summary>
        /// Runs on a click of the "tap" view: it stores the typed name, flags it as changed, asks
        /// the game to push scores, then reloads the page so the new name shows.
        /// </summary>
        void ChangeScores(object sender, EventArgs e)
        {
            LinearLayout layout = FindViewById<LinearLayout>(Resource.Id.layout1);
            layout.Visibility = ViewStates.Invisible;
            EditText txtUser = FindViewById<EditText>(Resource.Id.txtuser);

            txtUser.Visibility = ViewStates.Visible;

            // The name is taken as typed, so an empty box stores an empty name.
            LevelManager.Instance.UserName = txtUser.Text;
            LevelManager.Instance.UserChanged = true;

            Game1.Instance.DoUpdateScores();

            WebView webview = FindViewById<WebView>(Resource.Id.webView1);
            webview.Reload();
        }

        /// <summary>
        /// SetContentView must run before any FindViewById here, or the lookups find no views.
        /// </summary>
        void ShowScores()
        {         

            SetContentView(Resource.Layout.Webview);

            TextView txtScores = FindViewById<TextView>(Resource.Id.txtScores);

            // Touching the scores text swaps it for the name-entry layout. Touch fires on every
            // motion event, not once per tap.
            txtScores.Touch += delegate
            {
                LinearLayout layout = FindViewById<LinearLayout>(Resource.Id.layout1);
                layout.Visibility = ViewStates.Visible;
                txtScores.Visibility = ViewStates.Invisible;

            };

            TextView tap = FindViewById<TextView>(Resource.Id.tap);
            // Click fires once a tap; Touch would run this for each motion event.
            tap.Click += ChangeScores ;

            WebView webView = FindViewById<WebView>(Resource.Id.webView1);
            // The query carries the total score and the device id; only these two values are sent.
            var uri = string.Format(
                "https://scores.example/scores?score={0}&user={1}",
                          LevelManager.Instance.TotalScore,uuid);
            webView.LoadUrl(uri);
        }
    }
}
