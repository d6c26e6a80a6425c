/*
 * Hosts the game on Android: it creates Game1, scales its 1280x720 layout to the device screen,
 * and turns the game's events into platform actions such as the score screen, score upload,
 * interstitial ads, the rating prompt and feedback email or store page. The game view is placed in
 * a frame layout before the game runs. For an interstitial, Game1 first enters its Ads state,
 * which freezes its loop. DisplayInterstatial or AdClose must then call RestoreFromInterstatial to
 * unfreeze it. Lifecycle hooks save progress on stop and force a redraw and state restore on
 * resume.
 */
using System.Net;		// WebClient

using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;

using Microsoft.Xna.Framework;
using LodeRunner;
using LodeRunner.Managers;
using Android.Gms.Ads;
using Android.Telephony;
using Android.Views.InputMethods;
using Android.Widget;

namespace FreezeRunner
{
	[Activity (Label = "Penguin Strike", 
		MainLauncher = true, 
		Icon = "@drawable/icon", 
		Theme = "@style/Theme.Splash",
		AlwaysRetainTaskState = true,
		LaunchMode = LaunchMode.SingleInstance,
		ScreenOrientation = ScreenOrientation.Landscape,
		ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.KeyboardHidden | ConfigChanges.Keyboard | ConfigChanges.ScreenSize)]

    public class Activity1 : AndroidGameActivity
	{        
        private const string AD_UNIT_ID = "YOUR_BANNER_AD_UNIT_ID";
        private const string TEST_DEVICE_ID = "YOUR_TEST_DEVICE_ID";

        private AdView adView;
        private InterstitialAd interstitial;
        private bool hasAd = false;

        /// <summary>
        /// Every handler is attached before g.Run, and createAds needs the view the game has
        /// registered in its services, so it must come after the game is constructed.
        /// </summary>
        protected override void OnCreate (Bundle bundle)
        {
            base.OnCreate(bundle);
            var g = new Game1();

            var metrics = this.Resources.DisplayMetrics;

            // Scale factors relative to the 1280x720 layout Game1 draws in; for example, a
            // 1920x1080 screen gives 1.5 on both axes, and UpdateScale then sizes the back buffer
            // and draw matrix with them.
            var xPrecentage = (float)metrics.WidthPixels / 1280;
            var yPrecentage = (float)metrics.HeightPixels / 720;

            g.UpdateScale(xPrecentage, yPrecentage);

            g.OpenPage += Constants_OpenPage;
            // DoShowScores has already put the game in its Ads state; OnResume restores it when
            // this activity comes back to the front.
            g.ShowScores += (sender,e)=>
                {
                    StartActivity(typeof(ScoreActivity));
                };
            g.UpdateScores += UpdateScores;
            g.ShowInterstatial += (sender, e) =>
            {
                DisplayInterstatial();
            };
            g.RequestRating += (sender, e) =>
                {
                    AuditApp.Android.AndroidPlaystoreAudit.Instance.ShowPrompt(this);
                };
            // Replaces the content view with a frame holding the game view, so it runs before the
            // game starts.
            createAds((View)g.Services.GetService(typeof(View)));
            AuditApp.Android.AndroidPlaystoreAudit.Instance.Run(this);

			g.Run ();
		}

        private void createAds(View window)
        {
            // The frame stacks the horizontal layout, anchored bottom-centre, above the game view;
            // nothing is added to it here.
            var frame = new FrameLayout(this);
            var linearLayout = new LinearLayout(this);
            linearLayout.Orientation = Orientation.Horizontal;
            linearLayout.SetGravity(GravityFlags.Bottom | GravityFlags.CenterHorizontal);
            frame.AddView(window);
            frame.AddView(linearLayout);
            this.SetContentView(frame);
            // Any exception while creating or loading the interstitial is swallowed; hasAd then
            // stays false, so DisplayInterstatial falls back to restoring the game at once.
            try
            {
                interstitial = new InterstitialAd(this);
                interstitial.AdUnitId = "YOUR_INTERSTITIAL_AD_UNIT_ID";
                var listener = new adlistener();
                // hasAd turns true only when a load completes, and AdClose clears it again.
                listener.AdLoaded += () => { hasAd = true; };
                listener.AdClosed += AdClose;
                interstitial.AdListener = listener;
                interstitial.LoadAd(new AdRequest.Builder().Build());
            }
            catch (Exception)
            {
            }         
        }

        /// <summary>
        /// Either branch has to lead to RestoreFromInterstatial, since Game1 skips Update and Draw
        /// while it is in the Ads state.
        /// </summary>
        public void DisplayInterstatial()
        {
            if (hasAd)
                interstitial.Show();
            else
            {
                Game1.Instance.RestoreFromInterstatial();
            }
        }
        /// <summary>
        /// The flag is cleared before the reload, so a request made before the next ad loads
        /// restores the game straight away instead of showing an ad.
        /// </summary>
        public void AdClose()
        {
            hasAd = false;
            Game1.Instance.RestoreFromInterstatial();
            interstitial.LoadAd(new AdRequest.Builder().Build());
        }

        protected override void OnStop()
        {
            // Level progress is saved each time the activity leaves the foreground.
            Game1.Instance.Save();
            base.OnStop();
        }

        protected override void OnRestart()
        {
            base.OnRestart();
        }

        protected override void OnResume()
        {
            // On return from the score activity or an ad, this forces the first frame to draw,
            // asks for reinitialization and puts back the screen state saved before the Ads state.
            if (Game1.Instance != null)
            {
                Game1.Instance.ForceRedraw = true;
                Constants.ShouldReinitialize = true;
                Game1.Instance.RestoreFromInterstatial();
            }
            base.OnResume();
        }

        protected override void OnPause()
        {
            base.OnPause();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        private void UpdateScores(object sender, ScoresEventArgs e)
        {
            // The id comes from TelephonyManager.DeviceId. The user name defaults to the
            // environment's, unless the player changed it in the game; both are escaped, with null
            // sent as an empty value.
            var manager = (TelephonyManager)GetSystemService(Context.TelephonyService);
            var id = manager.DeviceId;
            var user = System.Environment.UserName;
            if (LevelManager.Instance.UserChanged)
                user = LevelManager.Instance.UserName;
            var client = new WebClient();
            var url = new Uri(string.Format("https://scores.example/updatescores?id={0}&level={1}&username={2}&score={3}", Uri.EscapeDataString(id ?? string.Empty), e.Level, Uri.EscapeDataString(user ?? string.Empty), e.Score));
            // The request is started and not awaited; no completion handler is attached, so its
            // result and any error go unobserved.
            client.DownloadStringAsync(url);
        }


        /// <summary>
        /// Only e.IsEmail is read: it chooses between a feedback email intent and a store page, and
        /// any exception from starting the intent is swallowed.
        /// </summary>
        private void Constants_OpenPage(object sender, PageEventArgs e)
        {
            try
            {
                if (e.IsEmail)
                {
                    var intent = new Intent(Intent.ActionSend);
                    intent.PutExtra(Intent.ExtraEmail, new string[] { "feedback@studio.example"
                });
                    intent.PutExtra(Intent.ExtraSubject, "Feedback");
                    intent.SetType("message/rfc822");
                    this.StartActivity(intent);
                }
                else
                {
                    var uri = Android.Net.Uri.Parse("https://play.google.com/store/apps/developer?id=SAMPLE+STUDIO");
                    var intent = new Intent(Intent.ActionView, uri);
                    this.StartActivity(intent);
                }
            }
            catch { }
        }
    }
}
