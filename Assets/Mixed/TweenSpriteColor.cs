/*
 * Sets a tk2dSprite's colour to a per-channel linear blend from from to to at the tween factor;
 * 0.5 between white and black gives mid grey.
 */
using UnityEngine;

public class TweenSpriteColor : UITweener {
    tk2dSprite sprite;
    public Color from = Color.white;
    public Color to = Color.white;

    void Awake() { sprite = GetComponent<tk2dSprite>(); }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        sprite.color = new Color(
            Mathf.Lerp(from.r, to.r, factor),
            Mathf.Lerp(from.g, to.g, factor),
            Mathf.Lerp(from.b, to.b, factor),
            Mathf.Lerp(from.a, to.a, factor));
    }
}
