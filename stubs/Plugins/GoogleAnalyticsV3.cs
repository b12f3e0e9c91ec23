// Stand-in for the analytics plug-in: sessions and hits go nowhere.
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour {
    public void StartSession() {
    }

    public void DispatchHits() {
    }

    public void StopSession() {
    }
}
