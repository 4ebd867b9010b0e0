// Stand-in for the Google Mobile Ads SDK's InterstitialAd (a full-screen ad). Not the SDK's code:
// written from AdMobMy. No ad service is asked and the ad is blank: a load is answered on the frame
// loop after LoadAd returns, and a shown ad only adds to ShownCount.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class InterstitialAd
    {
        private bool m_Loaded;

        public event EventHandler AdLoaded;

        public InterstitialAd(string adUnitId)
        {
        }

        /// <summary>
        /// The stand-in's own: interstitials shown in this scene (0 after EngineLoop.Reset).
        /// </summary>
        public static int ShownCount
        {
            get { return UnityEngine.Object.FindObjectsOfType<AdServer>().Sum(s => s.ShownCount); }
        }

        public void LoadAd(AdRequest request)
        {
            m_Loaded = false;
            AdServer.Get().Pending.Add(this);
        }

        public void Show()
        {
            // Only a loaded ad, once per load.
            if (m_Loaded)
            {
                m_Loaded = false;
                AdServer.Get().ShownCount++;
            }
        }

        internal void Answer()
        {
            m_Loaded = true;
            if (AdLoaded != null)
            {
                AdLoaded(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// The stand-in's own, not the SDK's: the ad service's side, an object in the scene that
    /// answers the loads on its next Update, as a reply from the network would come.
    /// </summary>
    internal class AdServer : MonoBehaviour
    {
        public readonly List<InterstitialAd> Pending = new List<InterstitialAd>();
        public int ShownCount;

        public static AdServer Get()
        {
            return FindObjectsOfType<AdServer>().FirstOrDefault() ?? new GameObject("Google Mobile Ads").AddComponent<AdServer>();
        }

        private void Update()
        {
            var answered = Pending.ToArray();
            Pending.Clear();
            foreach (var ad in answered)
            {
                ad.Answer();
            }
        }
    }
}
