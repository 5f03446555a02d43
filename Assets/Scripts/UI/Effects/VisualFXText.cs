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
        tk2dTextMesh tex = gameObject.AddComponent<tk2dTextMesh>();
        tex.font = levelEngine.library.font.data;
        tex.text = text;
        tex.color = color;
        tex.maxChars = text.Length;
        tex.scale = scale;
        tex.anchor = TextAnchor.LowerCenter;
        tex.Commit();
    }
}
