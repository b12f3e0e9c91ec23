/*
 * Story screen that shows the background and story prefab and plays the title music. It fills the
 * text from the localized string pack and raises eventTouch when the touch area is clicked.
 */
using UnityEngine;
using System;

public class SceneStory : MonoBehaviour 
{
    public event Action eventTouch;

	// Use this for initialization
	void Start ()
	{
        Util.fillRectAlignTop(Util.createSprite("story/back", (Component)null));
        Util.alignRectCenter(Util.createPrefab("story/story", this));

        InputHandler.registerClick(this, "touch", eventTouch);
        Main.playBackground("title");
        Util.deepFind(this, "text").GetComponent<SysFontText>().Text = StrPack.get("story");
	}
	
	// Update is called once per frame
	void Update ()
    {
	    
	}
}
