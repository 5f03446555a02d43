/*
 * Drives four spawn buttons held in child panels named Unit1 to Unit4. Start wires each found
 * panel's click to OnSimpleTap and keeps its filled sprite, and Update shows each slot's remaining
 * cooldown in that sprite. A click on a ready slot spawns that unit, pops the button with a scale
 * tween and plays the spawn sound.
 */
using System.Linq;
using UnityEngine;

public class UnitActionHandler : MonoBehaviour {

    PlayerSpawner playerSpawner;
    private UIFilledSprite[] unitAction = new UIFilledSprite[4];
   
    void Start() {
        UIPanel[] panels = GetComponentsInChildren<UIPanel>();
        for (int i = 0; i < 4; ++i) {
            string panelName = "Unit" + (i + 1);
            UIPanel foundPanel = panels.Where<UIPanel>(a => a.name == panelName).FirstOrDefault<UIPanel>();
            if (foundPanel != null) {
                UIEventListener.Get(foundPanel.gameObject).onClick += OnSimpleTap;
                unitAction[i] = foundPanel.GetComponentInChildren<UIFilledSprite>();
            } else {
                // A missing panel leaves its slot null, and both the click loop and Update skip
                // it.
                unitAction[i] = null;
            }
        }

        playerSpawner = null;
    }

	void OnSimpleTap (GameObject go) {

        // Clicks are ignored while the game is paused.
        if (Time.timeScale == 0)
            return;

        for (int i = 0; i < 4; ++i) {
            // A slot matches when the clicked object is the parent of its fill sprite.
            if (unitAction[i] != null && go == unitAction[i].transform.parent.gameObject) {
                if (playerSpawner.IsReady(i)) {
                    playerSpawner.Spawn(i);

                    TweenScale tween = go.GetComponent<TweenScale>();
                    // A reused tween is first sampled at its end, restoring the resting scale
                    // before it is read below; otherwise quick repeated clicks would grow the
                    // button each time.
                    if (tween == null)
                        tween = go.AddComponent<TweenScale>();
                    else
                        tween.Sample(1f, true);
                    tween.from = go.transform.localScale * 1.3f;
                    tween.to = go.transform.localScale;
                    tween.duration = 0.5f;
                    tween.method = UITweener.Method.EaseOut;
                    tween.style = UITweener.Style.Once;
                    tween.Reset();
                    tween.Play(true);

                    SoundPlayer soundPlayer = LevelEngine.instance.soundPlayer;
                    soundPlayer.PlaySound("Battle", "SpawnUnit");
                }
            }
        }
	}

    void Update() {
        for (int i = 0; i < 4; ++i) {
            if (unitAction[i] == null) continue;
            // The value goes straight into fillAmount, so it is expected to lie between 0 and 1.
            float cdPct = playerSpawner.CDRemainingPct(i);
            unitAction[i].fillAmount = cdPct;
        }
    }
}
