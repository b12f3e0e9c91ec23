/*
 * Top menu that builds the menu prefab between the banner and nend areas and shows the stone
 * balance and the counts of items 1 to 3. Each menu button forwards to its public event so the
 * caller can switch scenes. updateMoney is subscribed to the Tapjoy award event in Start and
 * removed in OnDestroy, so an award refreshes the balance only while this menu exists.
 */
using UnityEngine;
using System;

public class SceneTop : MonoBehaviour
{
    public event Action eventPlay;

    public event Action eventCredits;
    public event Action eventStatistics;

    public event Action eventPowerup;
    public event Action eventShop;
    public event Action eventCheat;

    void Start ()
    {
        Main.playBackground("title");
        Util.fitRectHeader(Util.createPrefab("top/top", this), 0, 0, Ad.bannerHeight(), Ad.nendHeight());
        Util.fillRectAlignTop(Util.createSprite("top/back", (Component)null));

        Util.deepFind(this, "money").GetComponent<SpriteCounter>().setValue(Profile.getStone(), false, false);

        InputHandler.registerClick(this, "play", eventPlay);
        InputHandler.registerClick(this, "credits", eventCredits);
        InputHandler.registerClick(this, "statistics", eventStatistics);
        InputHandler.registerClick(this, "shop", eventShop);
        InputHandler.registerClick(this, "powerup", eventPowerup);
        InputHandler.registerClick(this, "cheat", eventCheat);
        // The item counters are named num1 to num3 and read Profile item slots 1 to 3.
        for (int i = 1; i <= 3; i++) {
            Util.deepFind(this, "num" + i).GetComponent<SpriteCounter>().setValue(Profile.getItem(i), false, false);
        }
        Ad.showNend();
        Ad.showBanner();

        Ad.eventTapjoyAward += updateMoney;
        Ad.requestTapjoyRoutine();
    }
	
    void OnDestroy()
    {
        Ad.eventTapjoyAward -= updateMoney;
    }

    void updateMoney()
    {
        Util.deepFind(this, "money").GetComponent<SpriteCounter>().setValue(Profile.getStone(), false, false);
    }

    void Update()
    {

    }
}
