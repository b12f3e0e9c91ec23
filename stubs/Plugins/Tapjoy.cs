// Stand-in for the reward offer plug-in: the balance is 0 unless a test sets it, it is told
// through OnGetCurrencyBalanceResponse, and a placement never has content ready.
using System;

namespace TapjoyUnity {

public static class Tapjoy {
    public delegate void OnGetCurrencyBalanceResponseHandler(string currencyName, int balance);

    public static event OnGetCurrencyBalanceResponseHandler OnGetCurrencyBalanceResponse;

    public static int balance;

    /// <summary>
    /// The balance is reported at once under the fixed currency name stone, not fetched from the
    /// offer server.
    /// </summary>
    public static void GetCurrencyBalance() {
        Console.WriteLine("reward balance " + balance);
        if (OnGetCurrencyBalanceResponse != null) {
            OnGetCurrencyBalanceResponse("stone", balance);
        }
    }

    /// <summary>
    /// Spending raises no response event here and can take the balance below zero.
    /// </summary>
    public static void SpendCurrency(int amount) {
        if (amount > 0) {
            balance -= amount;
            Console.WriteLine("reward spent " + amount);
        }
    }

    public static void ShowOffers() {
        Console.WriteLine("offers shown");
    }
}

public class TJPlacement {
    public delegate void OnContentDismissHandler(TJPlacement placement);

    public static event OnContentDismissHandler OnContentDismiss;

    public static TJPlacement CreatePlacement(string name) {
        return new TJPlacement();
    }

    public void RequestContent() {
    }

    /// <summary>
    /// No content is ever available or ready in this stub, so the game's paths for shown offers
    /// never run.
    /// </summary>
    public bool IsContentAvailable() {
        return false;
    }

    public bool IsContentReady() {
        return false;
    }

    public void ShowContent() {
        if (OnContentDismiss != null) {
            OnContentDismiss(this);
        }
    }
}

}
