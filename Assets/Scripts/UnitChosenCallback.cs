/*
 * Forwards a tap on its own object to the stored callback, passing the object's name as the unit
 * type; with no callback set the tap is ignored.
 */
using UnityEngine;

public class UnitChosenCallback : MonoBehaviour {

    public delegate void Callback(string unitType);
    private Callback callback;

    void OnEnable() {
        EasyTouch.On_SimpleTap += OnSimpleTap;
    }

    void OnDisable() {
        EasyTouch.On_SimpleTap -= OnSimpleTap;
    }

    public void SetCallback(Callback callback) {
        this.callback = callback;
    }

    void OnSimpleTap(Gesture gest) {

        if (gest.pickObject != gameObject)
            return;

        if (callback != null)
            callback(gameObject.name);
    }
}
