/*
 * Stone purchase screen that builds the layout, wires the back and Tapjoy buttons, and sets up
 * four buy buttons that all buy the same product id. The amount credited comes from the num1 to
 * num4 counters in the prefab, read at click time. On success the amount is added to Profile and
 * an inventory query starts, and queryInventorySucceededEvent then consumes that product. SKU
 * mapping, handler subscription and OpenIAB.init run on every Start.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SceneStone : MonoBehaviour
{
    public event Action eventLeft;

    private int buynum;
    private SpriteCounter money;
    private string googlePublicKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
    // Use this for initialization
    void Start ()
    {
        Util.fillRectAlignBottom(Util.createPrefab("select/back", this));
        Util.alignRectHeader(Util.createPrefab("buy/buyStone", this));

        InputHandler.registerClick(this, "left", eventLeft);
        InputHandler.registerClick(this, "tapjoy", TapjoyUnity.Tapjoy.ShowOffers);

        money = Util.deepFind(this, "money").GetComponent<SpriteCounter>();

        for (int i = 1; i <= 4; i++) {
            // Each iteration binds its own counter, so buy3 credits whatever num3 shows when it is
            // clicked.
            SpriteCounter num = Util.deepFind(this, "num" + i).GetComponent<SpriteCounter>();
            InputHandler.registerClick(this, "buy" + i, () => {
                OnePF.OpenIAB.queryInventory(new string[] { "test_0000002" } );

                buynum = num.getValue();
                OnePF.OpenIAB.purchaseProduct("test_0000002", "");
            });
        }
        money.setValue(Profile.getStone(), false, false);

        OnePF.OpenIAB.mapSku("test_0000002", OnePF.OpenIAB_Android.STORE_GOOGLE, "test_0000002");
        OpenIABEventManager.purchaseSucceededEvent += purchaseSucceededEvent; 
        OpenIABEventManager.queryInventorySucceededEvent += queryInventorySucceededEvent;

        OnePF.Options options = new OnePF.Options();
        options.checkInventoryTimeoutMs = 20 * 1000;
        options.discoveryTimeoutMs = 10 * 1000;
        options.checkInventory = false;
        options.verifyMode = OnePF.OptionsVerifyMode.VERIFY_EVERYTHING;
        options.storeKeys = new Dictionary<string, string>{
            {OnePF.OpenIAB_Android.STORE_GOOGLE, googlePublicKey}
        };
        options.storeSearchStrategy = OnePF.SearchStrategy.INSTALLER_THEN_BEST_FIT;
        OnePF.OpenIAB.init(options);
        
    }
    
    // Update is called once per frame
    void Update ()
    {
    
    }

    void queryInventorySucceededEvent(OnePF.Inventory inventory)
    {
        OnePF.OpenIAB.consumeProduct(inventory.GetPurchase("test_0000002"));
    }

    void purchaseSucceededEvent(OnePF.Purchase purchase)
    {
        // Credits the stones and updates the balance, then queries the inventory so the consume
        // step runs in queryInventorySucceededEvent.
        Profile.incStone(buynum);
        money.setValue(Profile.getStone(), false, false);
        OnePF.OpenIAB.queryInventory(new string[] { "test_0000002" } );
    }
}
