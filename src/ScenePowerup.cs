/*
 * Runs a shop where stones buy items 1 to 3, with each quantity chosen by minus and plus buttons
 * before buying. updateAmount keeps each chosen quantity within what the stones and the cap of 99
 * items allow. updateMoney refreshes the balance and all three rows after every purchase and on
 * each ad reward event; OnDestroy removes that subscription.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Runtime.Serialization.Formatters.Binary;

public class ScenePowerup : MonoBehaviour {

    public event Action eventShop;
    public event Action eventTop; 

    private string[] itemname;
    /// <summary>
    /// Stone cost per item, indexed by item number; index 0 is unused.
    /// </summary>
    private int[] prices = {0, 5, 3, 5};

    private void updateMoney() {
        SpriteCounter moneycnt = Util.deepFind(this, "money").GetComponent<SpriteCounter>();
        // The counter shows at most 999, and the plus marker flags a balance above that.
        moneycnt.setValue(Math.Min(999, Profile.getStone()), false, false);
        if (Profile.getStone() > 999) {
            Util.deepFind(this, "plus").SetActive(true);
        } else {
            Util.deepFind(this, "plus").SetActive(false);
        }
        for (int i = 1; i <= 3; i++) {
            updateAmount(i);
        }
    }

    private void updateAmount(int idx) {
        int avail = Profile.getItem(idx);
        SpriteCounter num = Util.deepFind(this, "num" + idx).GetComponent<SpriteCounter>();
        Util.deepFind(this, "title" + idx).GetComponent<SysFontText>().Text = itemname[idx];
        Util.deepFind(this, "item" + idx).GetComponent<SpriteCounter>().setValue(avail, false, false);
        // Clamps the chosen quantity to what fits under 99 and what the stones pay for; with 12
        // stones, a price of 5 and 97 owned, it becomes at most 2.
        num.setValue(Math.Min(num.getValue(), Math.Min(99 - avail, Profile.getStone() / prices[idx])), false, false);
        // If the clamp leaves 0 but one more item is affordable and under the cap, the quantity
        // resets to 1.
        if (num.getValue() == 0 && Profile.getStone() >= prices[idx] && Profile.getItem(idx) < 99) {
            num.setValue(1, false, false);
        }
    }

	// Use this for initialization
	void Start () {
        // The names must exist before updateMoney runs, because it reads them through
        // updateAmount.
        itemname = new string[] { "", StrPack.get("item1"), StrPack.get("item2"), StrPack.get("item3") };

        GameObject powerup = Util.createPrefab("powerup/powerup", this);
        Util.fitRectHeader(powerup, 0, 0, Ad.bannerHeight(), 0);
        GameObject back = Util.createSprite("top/back", this);
        Util.fillRectAlignTop(back);

        updateMoney();
        for (int i=1; i<=3; i++) {
            int price = prices[i];
            SpriteCounter num = Util.deepFind(this, "num" + i).GetComponent<SpriteCounter>();
            int idx = i;
            updateAmount(i);
            Util.deepFind(this, "text" + i).GetComponent<SysFontText>().Text = StrPack.get("item" + i + "comment");
            InputHandler.registerClick(this, "d" + i, () => {
                num.setValue(Math.Max(0, num.getValue() - 1), false, false);
            });
            InputHandler.registerClick(this, "i" + i, () => {
                // A step up is taken only if the larger quantity is affordable, and the result is
                // then capped at 99 minus the owned count.
                if ((num.getValue() + 1) * price <= Profile.getStone()) {
                    num.setValue(Math.Min(99 - Profile.getItem(idx), num.getValue() + 1), false, false);
                }
            });
            InputHandler.registerClick(this, "buy" + i, () => {
                // Charges the price times the chosen quantity; a quantity of 0 changes nothing.
                Profile.incStone(-price * num.getValue());
                Profile.incItem(idx, num.getValue());
                for (int j = 1; j <= 3; j++)
                    updateAmount(j);
                updateMoney();
            });
        }

        InputHandler.registerClick(this, "top", eventTop);
        InputHandler.registerClick(this, "shop", eventShop);

        Main.playBackground("title");
        Ad.showBanner();
        Ad.eventTapjoyAward += updateMoney;
        Ad.requestTapjoyRoutine();
    }

    void OnDestroy() {
        Ad.eventTapjoyAward -= updateMoney;
    }

    // Update is called once per frame
    void Update () {
	
	}

}
