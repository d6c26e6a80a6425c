// Stand-in for Google Mobile Ads and the store rating prompt: an ad loads at once, showing it prints
// and closes it at once; the prompt prints what the store would do.
using System;

namespace Android.Gms.Ads
{
    public class AdListener
    {
        public virtual void OnAdLoaded() { }
        public virtual void OnAdClosed() { }
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public class AdView { }

    public class InterstitialAd
    {
        public InterstitialAd(Android.Content.Context context) { }

        public string AdUnitId { get; set; }
        public AdListener AdListener { get; set; }

        public void LoadAd(AdRequest request)
        {
            AdListener?.OnAdLoaded();
        }

        public void Show()
        {
            Console.WriteLine("[ads] interstitial {0} shown and closed", AdUnitId);
            AdListener?.OnAdClosed();
        }
    }
}

namespace AuditApp.Android
{
    public class AndroidPlaystoreAudit
    {
        public static AndroidPlaystoreAudit Instance { get; } = new AndroidPlaystoreAudit();

        public void Run(global::Android.App.Activity activity)
        {
            Console.WriteLine("[rating] counting the launches of {0}", activity.GetType().Name);
        }

        public void ShowPrompt(global::Android.App.Activity activity)
        {
            Console.WriteLine("[rating] store prompt: rate this app");
        }
    }
}
