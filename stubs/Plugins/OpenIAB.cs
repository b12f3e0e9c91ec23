// Stand-in for the billing plug-in: every purchase answers unpaid, unless a test's own call to
// OpenIAB.payNextPurchase has made the next one succeed. The inventory holds what was bought
// and not consumed.
using System;
using System.Collections.Generic;

namespace OnePF {

public class OpenIAB_Android {
    public const string STORE_GOOGLE = "com.google.play";
}

public class OpenIAB_iOS {
    public const string STORE = "appstore";
}

public enum OptionsVerifyMode { VERIFY_EVERYTHING, VERIFY_SKIP, VERIFY_ONLY_KNOWN }

public enum SearchStrategy { INSTALLER, BEST_FIT, INSTALLER_THEN_BEST_FIT }

public class Options {
    public int checkInventoryTimeoutMs;
    public int discoveryTimeoutMs;
    public bool checkInventory;
    public OptionsVerifyMode verifyMode;
    public string[] availableStoreNames;
    public Dictionary<string, string> storeKeys;
    public SearchStrategy storeSearchStrategy;
}

public class Purchase {
    public string Sku;
}

public class Inventory {
    internal List<Purchase> purchases = new List<Purchase>();

    public List<Purchase> GetAllPurchases() {
        return new List<Purchase>(purchases);
    }

    public Purchase GetPurchase(string sku) {
        return purchases.Find(p => p.Sku == sku);
    }
}

public static class OpenIAB {
    static Inventory inventory = new Inventory();
    static bool paidNext;

    public static void payNextPurchase() {
        paidNext = true;
    }

    /// <summary>
    /// Init and mapSku ignore their arguments in this stub, so no store is connected, and no setup
    /// event is raised.
    /// </summary>
    public static void init(Options options) {
    }

    public static void mapSku(string sku, string storeName, string storeSku) {
    }

    /// <summary>
    /// Each purchase settles at once here with no store dialog; without payNextPurchase it fails
    /// with code 6, and a paid flag serves one purchase only.
    /// </summary>
    public static void purchaseProduct(string sku, string developerPayload) {
        if (!paidNext) {
            Console.WriteLine("purchase " + sku + " unpaid");
            OpenIABEventManager.fail(6, "unpaid");
            return;
        }
        paidNext = false;
        Purchase p = new Purchase { Sku = sku };
        inventory.purchases.Add(p);
        Console.WriteLine("purchase " + sku + " paid");
        OpenIABEventManager.succeed(p);
    }

    /// <summary>
    /// Consuming raises no event in this stub, unlike the plug-in, which reports the consume's
    /// result through its event manager.
    /// </summary>
    public static void consumeProduct(Purchase purchase) {
        inventory.purchases.Remove(purchase);
    }

    /// <summary>
    /// The sku list is ignored: the query always succeeds at once and reports every purchase still
    /// held.
    /// </summary>
    public static void queryInventory(string[] skus) {
        OpenIABEventManager.inventoryFound(inventory);
    }
}

}

public class OpenIABEventManager {
    public static event Action<int, string> purchaseFailedEvent;
    public static event Action<OnePF.Purchase> purchaseSucceededEvent;
    public static event Action<OnePF.Inventory> queryInventorySucceededEvent;

    internal static void fail(int code, string message) {
        if (purchaseFailedEvent != null) {
            purchaseFailedEvent(code, message);
        }
    }

    internal static void succeed(OnePF.Purchase p) {
        if (purchaseSucceededEvent != null) {
            purchaseSucceededEvent(p);
        }
    }

    internal static void inventoryFound(OnePF.Inventory inventory) {
        if (queryInventorySucceededEvent != null) {
            queryInventorySucceededEvent(inventory);
        }
    }
}
