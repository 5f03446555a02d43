/*
 * Developer key shortcuts that log loaded resources. Releasing D lists textures named atlas0 with
 * their sizes and a count, and releasing A lists the name of every tk2dSpriteAnimation and a
 * count.
 */
using UnityEngine;

public class DebugObject : MonoBehaviour
{
    void Start ()
    {
    
    }
    
    // Update is called once per frame
    void Update ()
    {
        if (Input.GetKeyUp(KeyCode.D)) CountTextures();
        if (Input.GetKeyUp(KeyCode.A)) CountAnimations();
    }
    
    void CountTextures()
    {
        // FindObjectsOfTypeAll also returns loaded assets that are not placed in the scene, so the
        // count covers all loaded instances.
        Object[] all = Resources.FindObjectsOfTypeAll(typeof(Texture));
        int count = 0;
        foreach (Object obj in all)
        {
            if (obj.name == "atlas0")
            {
                Texture t = obj as Texture;
                Debug.Log(string.Format("{0} {1}x{2}", t.name, t.width, t.height));
                count ++;
            }
        }
        Debug.Log(count.ToString());
    }
    
    void CountAnimations()
    {
        // Logs each animation's name, then the total.
        Object[] all = Resources.FindObjectsOfTypeAll(typeof(tk2dSpriteAnimation));
        int count = 0;
        foreach (Object obj in all)
        {
            Debug.Log(obj.name);
            count ++;
        }
        Debug.Log(count.ToString());
    }    
}
