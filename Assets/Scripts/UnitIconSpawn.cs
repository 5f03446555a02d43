/*
 * Makes a bar icon spawn its unit. Register stores the icon's slot and registers the unit type
 * with faction 0's spawner under that slot. A tap or double tap then spawns the unit if the slot
 * is ready and supply allows, or flashes the SupplyLabel when only supply is lacking. Update shows
 * the slot fully filled while it is not ready.
 */
using UnityEngine;

public class UnitIconSpawn : MonoBehaviour {

    PlayerSpawnerResource playerSpawner;

    /// <summary>
    /// Stays -1 until Register assigns the slot given by UnitsBar.
    /// </summary>
    private int mySlot = -1;
    private UnitIcon unitIcon;

    void Start() {
        playerSpawner = LevelEngine.instance.factions[0].playerSpawner;
        unitIcon = gameObject.GetComponent<UnitIcon>();
    }

    void OnEnable() {
        EasyTouchExt.On_TapOrDoubleTap += OnTapOrDoubleTap;
    }

    void OnDisable() {
        EasyTouchExt.On_TapOrDoubleTap -= OnTapOrDoubleTap;
    }

    public void Register(int slot, string unitType) {
        mySlot = slot;
        LevelEngine.instance.factions[0].playerSpawner.RegisterUnit(mySlot, unitType);
    }

    void OnTapOrDoubleTap(Gesture gest, bool isDouble) {

        if (gest.pickObject != gameObject)
            return;

        // A tap on a slot that is not ready does nothing.
        if (playerSpawner.IsReady(mySlot)) {

            if (playerSpawner.IsReadySupply()) {
                playerSpawner.Spawn(mySlot);
                PlaySpawnEffect();
            } else {
                // Flashes red and settles back on white.
                UIEffects.LabelColorEffect("SupplyLabel", Color.white, Color.red);
            }
        }
    }

    void PlaySpawnEffect() {

        GameObject go = gameObject;

        TweenScale tween = go.GetComponent<TweenScale>();
        // An existing tween is sampled at its end first so the scale read below is the resting one
        // and repeated taps do not compound the 1.3 pop.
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

    void Update() {
        // The fill is binary, 0 when ready and 1 otherwise, not a cooldown fraction.
        if (playerSpawner.IsReady(mySlot))
            unitIcon.SetFill(0.0F);
        else
            unitIcon.SetFill(1.0F);
    }
}
