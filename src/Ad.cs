/*
 * Static wrappers for the app's ad and reward services: an AdMob interstitial and bottom banner, a
 * Nend icon ad, and a Tapjoy currency balance and a "Result" placement. The interstitial works as
 * an exit ad, because closing it quits the application and asking to show it a second time quits
 * as well. Tapjoy balance responses go to HandleGetCurrencyBalanceResponse, which credits stones
 * and raises eventTapjoyAward. Showing the Result placement hides the banner and Nend ad first.
 * When no content is ready, eventResultDismiss is raised at once, so callers continue the same way
 * in both cases.
 */
using GoogleMobileAds.Api;
using System;
using NendUnityPlugin.AD;
using UnityEngine;

public class Ad : UnityEngine.MonoBehaviour {
    private static GoogleMobileAds.Api.InterstitialAd interstitial;

    public static event System.Action eventResultDismiss;
    public static event Action eventTapjoyAward;
    private static TapjoyUnity.TJPlacement resultPlacement;
    private static bool isShow;

    public static void RequestInterstitial() {
        // Requests interstitial ad.

        string adUnitId = "YOUR_INTERSTITIAL_AD_UNIT_ID";

        interstitial = new InterstitialAd(adUnitId);
        AdRequest request = new AdRequest.Builder().Build();

        // Closing the interstitial ends the application, so it is only meant to be shown on the
        // way out.
        interstitial.AdClosed += (object sender, EventArgs e) => {
            Application.Quit();
        };

        interstitial.LoadAd(request);
    }

    /// <summary>
    /// The whole reported balance is credited through Profile.incStone and then spent on the Tapjoy
    /// side, so the next balance response reports only what was earned since.
    /// </summary>
    public static void HandleGetCurrencyBalanceResponse(string currencyName, int balance) {
        Profile.incStone(balance);
        TapjoyUnity.Tapjoy.SpendCurrency(balance);
        if (eventTapjoyAward != null) {
            eventTapjoyAward();
        }
    }

    /// <summary>
    /// Asks for the balance at once, then gives a SimpleAnimator a 5f entry followed by a callback
    /// that asks again.
    /// </summary>
    public static void requestTapjoyRoutine() {
        requestTapjoyBalance();

        SimpleAnimator ani = Util.createComponent<SimpleAnimator>();
        ani.add(5f, null);
        ani.add(0f, obj => {
            requestTapjoyBalance();
        });
        ani.play(true);
    }

    public static void requestTapjoyBalance() {
        // Removing the handler before adding it keeps exactly one subscription however often this
        // runs, so each response is credited once.
        TapjoyUnity.Tapjoy.OnGetCurrencyBalanceResponse -= HandleGetCurrencyBalanceResponse;
        TapjoyUnity.Tapjoy.OnGetCurrencyBalanceResponse += HandleGetCurrencyBalanceResponse;
        TapjoyUnity.Tapjoy.GetCurrencyBalance();
    }

    public static void requstResult() {
        // The placement and its static dismiss subscription are created together only once, so
        // eventResultDismiss fires once per dismissal; the lambda ignores which placement was
        // dismissed.
        if (resultPlacement == null) {
            resultPlacement = TapjoyUnity.TJPlacement.CreatePlacement("Result");
            TapjoyUnity.TJPlacement.OnContentDismiss += (TapjoyUnity.TJPlacement placement) => {
                if (eventResultDismiss != null) {
                    eventResultDismiss();
                }
            };
        }
        resultPlacement.RequestContent();
    }

    public static void showResult() {
        // With no placement, or with content not both available and ready, the dismiss event is
        // raised directly instead of showing anything.
        if (resultPlacement == null || !resultPlacement.IsContentAvailable() || !resultPlacement.IsContentReady()) {
            eventResultDismiss();
        }
        else {
            Main.stopBackground();
            Ad.closeBanner();
            Ad.closeNend();
            resultPlacement.ShowContent();
        }
    }

    public static void showInterstitial() {
        if (interstitial.IsLoaded()) {
            // isShow is set on the first show, so a second call with a loaded ad quits the
            // application before Show runs.
            if (isShow) {
                Application.Quit();
            }
            isShow = true;
            interstitial.Show();
        }
    }

    private static BannerView bannerView;

    public static void RequestBanner() {
        // Requests banner ad.
        if (bannerView == null) {
            string adUnitId = "YOUR_BANNER_AD_UNIT_ID";

            bannerView = new BannerView(adUnitId, AdSize.Banner, AdPosition.Bottom);
            AdRequest request = new AdRequest.Builder()
                .Build();
            bannerView.LoadAd(request);
        }
        // Runs on every call, so a banner starts hidden, whether new or existing, until
        // showBanner.
        bannerView.Hide();
    }

    public static void showBanner() {
        if (bannerView != null) {
            bannerView.Show();
        }
    }

    public static void closeBanner() {
        if (bannerView != null) {
            bannerView.Hide();
        }
    }

    private static NendUnityPlugin.AD.MyIConAd nend;

    public static void closeNend() {
        if (nend != null) {
            nend.Hide();
        }
    }

    /// <summary>
    /// The Nend component is created on first use and reused after that.
    /// </summary>
    public static void showNend() {
        if (nend == null) {
            nend = Util.createComponent<NendUnityPlugin.AD.MyIConAd>();
        }
        nend.Show();
    }

    /// <summary>
    /// Converts 75 density-independent units to pixels at a 160 dpi baseline; at 320 dpi this gives
    /// 150.
    /// </summary>
    public static float nendHeight() {
        return 75 * Screen.dpi / 160;
    }

    /// <summary>
    /// Same conversion for 90 units; at 320 dpi this gives 180.
    /// </summary>
    public static float bannerHeight() {
        return 90 * Screen.dpi / 160;
    }

    // Use this for initialization
    void Start() {

    }

    // Update is called once per frame
    void Update() {

    }
}
