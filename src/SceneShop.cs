/*
 * Shop scene that lays out the shop, wires a rule page link, a back button, a Tapjoy offer wall
 * and four buy buttons, and shows the stone balance. A buy button stores its tier's stone amount
 * in buynum and starts an OpenIAB purchase. purchaseSucceededEvent then credits buynum stones to
 * Profile, refreshes the display and consumes the purchase. Store mapping and OpenIAB.init run
 * once per process, behind the static init flag.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SceneShop : MonoBehaviour
{
    public event Action eventTop;

    private static bool init = false;
    /// <summary>
    /// Stone amounts by button number. Index 0 is never read because the buttons run 1 to 4, so
    /// buy2 credits 35.
    /// </summary>
    private int[] nums = new int[] { 0, 15, 35, 55, 80 };
    private string[] ids = new string[] { "jp.co.telrenor.ddd.005", "jp.co.telrenor.ddd.002", "jp.co.telrenor.ddd.003", "jp.co.telrenor.ddd.004" };
    /// <summary>
    /// Amount to credit for the purchase in progress. A later click overwrites it, so only the last
    /// clicked tier counts.
    /// </summary>
    private int buynum;
    private static Action ct;
    private static Action<int, string> cu;
    private string googlePublicKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";

	void Start ()
	{
        Util.fitRectHeader(Util.createPrefab("shop/shop", this), 0, 0, 0, 0);
        Util.fillRectAlignTop(Util.createSprite("top/back", this));

        if (Application.systemLanguage != SystemLanguage.Japanese) {
            Util.deepFind(this, "rule").SetActive(false);
        }
        InputHandler.registerClick(this, "rule", () => {
            Application.OpenURL("http://www.sample-games.example/transaction4.html");
        });

        InputHandler.registerClick(this, "top", eventTop);
        InputHandler.registerClick(this, "tapjoy", TapjoyUnity.Tapjoy.ShowOffers);

        for (int i = 1; i <= 4; i++) {
            int num = nums[i];
            // Copies of the loop variable give each click handler its own tier. For example, buy3
            // uses nums[3] and ids[2].
            int idx = i;
            InputHandler.registerClick(this, "buy" + i, () => {
                buynum = num;
                OnePF.OpenIAB.purchaseProduct(ids[idx - 1], "");
            });
        }

        updateMoney();

        // The flag is static, so the SKU mapping and init run once even when the shop scene is
        // opened again.
        if (!init) {
            init = true;
            for (int i = 1; i <= 4; i++) {
                OnePF.OpenIAB.mapSku(ids[i - 1], OnePF.OpenIAB_Android.STORE_GOOGLE, ids[i - 1]);
            }
            for (int i = 1; i <= 4; i++) {
                OnePF.OpenIAB.mapSku(ids[i - 1], OnePF.OpenIAB_iOS.STORE, ids[i - 1]);
            }

            OpenIABEventManager.purchaseFailedEvent += (arg1, arg2) => {
            };

            OnePF.Options options = new OnePF.Options();
            options.checkInventoryTimeoutMs = 20 * 1000;
            options.discoveryTimeoutMs = 10 * 1000;
            options.checkInventory = false;
            options.verifyMode = OnePF.OptionsVerifyMode.VERIFY_EVERYTHING;
            options.availableStoreNames = new string[] { OnePF.OpenIAB_Android.STORE_GOOGLE, OnePF.OpenIAB_iOS.STORE };
            options.storeKeys = new Dictionary<string, string>{
                {OnePF.OpenIAB_Android.STORE_GOOGLE, googlePublicKey}
            };
            options.storeSearchStrategy = OnePF.SearchStrategy.INSTALLER_THEN_BEST_FIT;
            OnePF.OpenIAB.init(options);
        }
        // This is attached on every Start and removed in OnDestroy, so only the live shop instance
        // credits stones.
        OpenIABEventManager.purchaseSucceededEvent += purchaseSucceededEvent; 

        TapjoyUnity.Tapjoy.GetCurrencyBalance();

        Ad.eventTapjoyAward += updateMoney;
        Ad.requestTapjoyRoutine();
	}
	
    void OnDestroy()
    {
        OpenIABEventManager.purchaseSucceededEvent -= purchaseSucceededEvent; 
        Ad.eventTapjoyAward -= updateMoney;
    }

    void updateMoney()
    {
        SpriteCounter money = Util.deepFind(this, "money").GetComponent<SpriteCounter>();
        // The display caps at 999. With 1200 stones the counter shows 999 and the plus marker is
        // shown.
        money.setValue(Math.Min(999, Profile.getStone()), false, false);
        if (Profile.getStone() > 999) {
            Util.deepFind(this, "plus").SetActive(true);
        }
        else {
            Util.deepFind(this, "plus").SetActive(false);
        }
    }

    void Update()
    {

    }

    void queryInventorySucceededEvent(OnePF.Inventory inventory)
    {
        foreach (var purchase in inventory.GetAllPurchases()) {
            OnePF.OpenIAB.consumeProduct(purchase);
        }
    }

    void purchaseSucceededEvent(OnePF.Purchase purchase)
    {
        Profile.incStone(buynum);
        updateMoney();
        OnePF.OpenIAB.consumeProduct(purchase);
    }
}
