/*
 * A MonoBehaviour whose Start and Update do nothing.
 */
using UnityEngine;

public class EventHandler : MonoBehaviour {
	void Start () {
	    
	}
	
	void Update () {
	    
	}
}
