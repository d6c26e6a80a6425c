using System;
using Android.Gms.Ads;

namespace FreezeRunner
{
    /// <summary>
    /// Raises AdLoaded and AdClosed from the interstitial's callbacks.
    /// </summary>
    public class adlistener : AdListener
    {
        public event Action AdLoaded;
        public event Action AdClosed;

        public override void OnAdLoaded()
        {
            if (AdLoaded != null)
                AdLoaded();
        }

        public override void OnAdClosed()
        {
            if (AdClosed != null)
                AdClosed();
        }
    }
}
