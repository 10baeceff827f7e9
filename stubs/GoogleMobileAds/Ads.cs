/*
 * Stands in for the Google Mobile Ads Unity plugin (GoogleMobileAds.Api types that src/ lacks):
 * an interstitial loads on the frame after LoadAd (OnAdLoaded), and Show logs the ad to stderr and
 * raises OnAdClosed on the next frame, as if the player closed it at once.
 */
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        AdRequest()
        {
        }

        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class AdSize
    {
        public int Width { get; }
        public int Height { get; }

        public AdSize(int width, int height)
        {
            Width = width;
            Height = height;
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class CustomNativeEventArgs : EventArgs
    {
    }

    public class InterstitialAd
    {
        readonly string adUnitId;
        bool loaded;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdClosed;

        public InterstitialAd(string adUnitId)
        {
            this.adUnitId = adUnitId;
        }

        public void LoadAd(AdRequest request)
        {
            EngineHost.Post(() =>
            {
                loaded = true;
                if (OnAdLoaded != null)
                    OnAdLoaded(this, EventArgs.Empty);
            });
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        public void Show()
        {
            if (!loaded)
                return;
            loaded = false;
            Console.Error.WriteLine("ad: interstitial " + adUnitId);
            EngineHost.Post(() =>
            {
                if (OnAdClosed != null)
                    OnAdClosed(this, EventArgs.Empty);
            });
        }

        public void Destroy()
        {
            loaded = false;
        }
    }
}
