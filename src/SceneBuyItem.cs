/*
 * Builds an item shop screen whose four buy buttons spend stones on items, reading each price from
 * its on-screen counter at the moment of the click. A purchase the balance can't cover raises
 * eventBuyStone instead. The left, right and stone-icon buttons forward to the matching events.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Runtime.Serialization.Formatters.Binary;

public class SceneBuyItem : MonoBehaviour {

    public event Action eventLeft;
    public event Action eventRight;
    public event Action eventBuyStone;

    // Use this for initialization
    void Start() {
        GameObject back = Util.createPrefab("select/back", this);
        Util.fillRectAlignBottom(back);

        GameObject buy = Util.createPrefab("buy/buyItem", this);
        Util.alignRectHeader(buy);

        InputHandler.registerClick(this, "left", eventLeft);
        InputHandler.registerClick(this, "right", eventRight);
        InputHandler.registerClick(this, "stoneIcon", eventBuyStone);

        SpriteCounter money = Util.deepFind(this, "money").GetComponent<SpriteCounter>();
        money.setValue(Profile.getStone(), false, false);

        // Slots run from 1 to 4. idx copies i so that each click handler keeps its own slot rather
        // than the loop's final value.
        for (int i = 1; i <= 4; i++) {
            int idx = i;
            SpriteCounter price = Util.deepFind(this, "price" + i).GetComponent<SpriteCounter>();
            InputHandler.registerClick(this, "buy" + i, () => {
                if (Profile.getStone() < price.getValue()) {
                    eventBuyStone();
                } else {
                    Profile.incStone(-price.getValue());
                    Profile.incItem(idx, 1);
                    money.setValue(Profile.getStone(), false, false);
                }
            });
        }
    }

    // Update is called once per frame
    void Update() {

    }
}
