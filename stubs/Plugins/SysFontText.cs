// Stand-in for the system-font text plug-in: it keeps its text; drawing it is the renderer's.
using UnityEngine;

public class SysFontText : MonoBehaviour {
    public string Text { get; set; }
}
