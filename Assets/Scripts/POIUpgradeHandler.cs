/*
 * Shows two upgrade buttons for a camp and converts the camp when one is tapped. Start finds the
 * Upgrade1 and Upgrade2 children, writes their labels and reveals them after a short delay. SetPOI
 * must supply the camp before taps do anything. The first button changes it to the pharos type and
 * the second to the large camp type, but only while the player still owns it.
 */
using UnityEngine;
using System.Collections;

public class POIUpgradeHandler : MonoBehaviour {

    private GameObject btn1;
    private GameObject btn2;
    private MEPOI poi;

    void Start() {
        
        btn1 = transform.FindChild("Upgrade1").gameObject;
        btn2 = transform.FindChild("Upgrade2").gameObject;

        SetLabels();

        StartCoroutine(ShowUpgrades());
    }

    IEnumerator ShowUpgrades() {

        // Real time is used, so the 0.3 second delay still passes while Time.timeScale is 0.
        float startTime = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup - startTime < 0.3f)
            yield return null;

        btn1.gameObject.SetActive(true);
        btn2.gameObject.SetActive(true);
    }
	
    void OnEnable() {
        EasyTouch.On_SimpleTap += OnTap;
    }

    void OnDisable() {
        EasyTouch.On_SimpleTap -= OnTap;
    }

    void OnTap(Gesture gest) {

        if (gest.pickObject != btn1 && gest.pickObject != btn2)
            return;

        if (poi == null)
            return;

        LevelEngine.instance.infoPane.HidePane();

        // Ownership is checked at tap time because the camp may have changed hands while the
        // buttons were shown; the pane is already hidden either way.
        if (!poi.isOwnedByPlayer()) {
            InfoPane.ShowText("You no longer control this camp!", 3.0f);
            return;   
        }

        if (gest.pickObject == btn1)
            poi.ChangeType(MEPOI._pharosName);
        else if (gest.pickObject == btn2)
            poi.ChangeType(MEPOI._largeCampName);

        SoundPlayer.instance.PlaySound("Battle", "UpgradePoiClick");
    }

    public void SetPOI(MEPOI poi) {
        this.poi = poi;
    }

    void SetLabels() {   
        UILabel supplyLabel1 = btn1.transform.FindChild("SupplyLabel").GetComponent<UILabel>();
        UILabel regenLabel1 = btn1.transform.FindChild("RegenLabel").GetComponent<UILabel>();
        UILabel supplyLabel2 = btn2.transform.FindChild("SupplyLabel").GetComponent<UILabel>();
        // Each label starts with a fixed glyph character; the supply labels append the numbers 1
        // and 4.
        regenLabel1.text = "\u008D";
        supplyLabel1.text = "\u0087" + 1;
        supplyLabel2.text = "\u0087" + 4;
    }
}
