using UnityEngine;

public class SortingLayerSetter : MonoBehaviour
{
    public int index;
    public bool trigger;

    // Use this for initialization
    void Start ()
    {
    
    }
    
    // Update is called once per frame
    void Update ()
    {
        // One-shot flag: once trigger is set, the next Update applies index as the sorting order
        // and clears the flag.
        if (trigger) {
            trigger = false;
            particleSystem.renderer.sortingOrder = index;
        }
    }
}
