/*
 * Statistics scene that lays out the stat prefab between the ad banner and nend areas. It fills
 * four counters with the saved best depth, best score, total depth and play count, shows both ads
 * and raises eventTop from the top button.
 */
using UnityEngine;
using System;

public class SceneStat : MonoBehaviour
{
    public event Action eventTop;

	void Start ()
	{
        Util.fitRectHeader(Util.createPrefab("stat/stat", this), 0, 0, Ad.bannerHeight(), Ad.nendHeight());
        Util.fillRectAlignTop(Util.createSprite("top/back", this));

        InputHandler.registerClick(this, "top", eventTop);

        Util.deepFind(this, "depth").GetComponent<SpriteCounter>().setValue(Profile.getHidepth(), false, false);
        Util.deepFind(this, "score").GetComponent<SpriteCounter>().setValue(Profile.getHiscore(), false, false);
        Util.deepFind(this, "totaldepth").GetComponent<SpriteCounter>().setValue(Profile.getTotalDepth(), false, false);
        Util.deepFind(this, "count").GetComponent<SpriteCounter>().setValue(Profile.getPlayCount(), false, false);
        
        Ad.showBanner();
        Ad.showNend();
	}
	
	void Update ()
	{
	
	}
}
