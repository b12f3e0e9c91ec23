/*
 * Routes taps to named child objects and lets one tap win per frame. The static handler points to
 * the single instance set in Awake, so an InputHandler must exist before any static call.
 * cancelAllMouseClick raises isCancel and resets input, and LateUpdate clears the flag. Any click
 * handled earlier in a frame therefore blocks later ClickHandlers and GetMouseDown for the rest of
 * that frame. The register methods find a descendant by name through Util.deepFind and attach a
 * handler, returning false when none is found.
 */
using UnityEngine;

public class InputHandler : MonoBehaviour {
    private bool isCancel = false;
    private static InputHandler handler;

    private class MouseHandler : MonoBehaviour {
        private System.Action down, exit, up;
        public static void register(GameObject obj, System.Action down, System.Action exit, System.Action up) {
            MouseHandler handler = obj.AddComponent<MouseHandler>();
            handler.down = down;
            handler.exit = exit;
            handler.up = up;
        }
        /// <summary>
        /// Unlike ClickHandler, this runs down without checking isCancel, but it still cancels
        /// other clicks in the same frame.
        /// </summary>
        void OnMouseDown() {
            cancelAllMouseClick();
            down();
        }
        void OnMouseExit() {
            exit();
        }
        void OnMouseUp() {
            up();
        }
    }

    private class ClickHandler : MonoBehaviour {
        private System.Action action;
        public static ClickHandler create(GameObject obj, System.Action action) {
            ClickHandler handler = obj.AddComponent<ClickHandler>();
            handler.action = action;
            return handler;
        }
        void OnMouseDown() {
            // A click that is already handled this frame suppresses this one, including its sound.
            if (!handler.isCancel) {
                Main.playEffect("click", 1);
                cancelAllMouseClick();
                action();
            }
        }
    }

    public static bool GetMouseDown() {
        // True only for a fresh left-button press that no click handler has consumed this frame.
        return !handler.isCancel && Input.GetMouseButtonDown(0);
    }

    public static bool registerMouseEvent(Component obj, string collName, System.Action down, System.Action exit, System.Action up) {
        return registerMouseEvent(obj.gameObject, collName, down, exit, up);
    }
    public static bool registerMouseEvent(GameObject obj, string collName, System.Action down, System.Action exit, System.Action up) {
        GameObject anyObject = Util.deepFind(obj, collName);
        if (anyObject == null) {
            return false;
        }
        MouseHandler.register(anyObject, down, exit, up);
        return true;
    }

    public static bool registerClick(Component obj, string collName, System.Action action) {
        return registerClick(obj.gameObject, collName, action);
    }
    public static bool registerClick(GameObject obj, string collName, System.Action action) {
        GameObject anyObject = Util.deepFind(obj, collName);
        if (anyObject == null) {
            return false;
        }
        ClickHandler.create(anyObject, action);
        return true;
    }

    void Awake() {
        handler = this;
    }

    public static void cancelAllMouseClick() {
        // Resetting the input axes also makes Input.GetMouseButtonDown report false for the rest
        // of the frame.
        Input.ResetInputAxes();
        handler.isCancel = true;
    }

	// Update is called once per frame
	void Update () {

    }

    void LateUpdate() {
        // Clearing here, after the frame's Update calls, keeps the flag raised for everything that
        // ran before it in the frame.
        isCancel = false;
    }
}
