/*
 * Floating text effect. SetText adds a tk2dTextMesh with the library font, the given colour and
 * scale, anchored at lower centre. When moving is set, Update drifts the text upward at moveSpeed
 * units per second, then runs the base position update.
 */
using UnityEngine;

public class VisualFXText : MEVisualFX {
    public bool moving = false;
    public float moveSpeed = 3f;

    void Start()
    {

    }
    private new void Update()
    {
        if (moving) transform.Translate(new Vector2(0, Time.deltaTime * moveSpeed));
        base.Update();
    }
    public void SetText(string text, Color color, Vector2 scale)
    {
        tk2dTextMesh textMesh = gameObject.AddComponent<tk2dTextMesh>();
        textMesh.font = levelEngine.library.font.data;
        textMesh.text = text;
        textMesh.color = color;
        // maxChars equals the text length, so the mesh holds exactly this string.
        textMesh.maxChars = text.Length;
        textMesh.scale = scale;
        textMesh.anchor = TextAnchor.LowerCenter;
        textMesh.Commit();
    }
}
