// Stand-in for the banner and interstitial ad plug-in and the icon ad plug-in: no ad is fetched;
// each prints a line when it is shown or hidden. An interstitial loads at once and, shown, is
// closed at once.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api {

public class AdRequest {
    public class Builder {
        public AdRequest Build() {
            return new AdRequest();
        }
    }
}

public class AdSize {
    public static readonly AdSize Banner = new AdSize();
}

public enum AdPosition { Top, Bottom }

public class InterstitialAd {
    public event EventHandler<EventArgs> AdClosed;
    bool loaded;

    public InterstitialAd(string adUnitId) {
    }

    public void LoadAd(AdRequest request) {
        loaded = true;
    }

    public bool IsLoaded() {
        return loaded;
    }

    public void Show() {
        Console.WriteLine("interstitial shown");
        Console.WriteLine("interstitial closed");
        if (AdClosed != null) {
            AdClosed(this, EventArgs.Empty);
        }
    }
}

public class BannerView {
    bool shown;

    public BannerView(string adUnitId, AdSize size, AdPosition position) {
    }

    public void LoadAd(AdRequest request) {
    }

    public void Show() {
        if (!shown) {
            Console.WriteLine("banner shown");
        }
        shown = true;
    }

    public void Hide() {
        if (shown) {
            Console.WriteLine("banner hidden");
        }
        shown = false;
    }
}

}

namespace NendUnityPlugin.AD {

public class MyIConAd : MonoBehaviour {
    bool shown;

    public void Show() {
        if (!shown) {
            Console.WriteLine("icon ad shown");
        }
        shown = true;
    }

    public void Hide() {
        if (shown) {
            Console.WriteLine("icon ad hidden");
        }
        shown = false;
    }
}

}
