/*
 * Empty behaviour whose Start and Update do nothing.
 */
using UnityEngine;

public class SceneTest2 : MonoBehaviour
{
	void Start ()
    {
	        
	}
	
    void Update ()
    {
	
	    }
}
