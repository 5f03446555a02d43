/*
 * Types text into a UILabel on the same object one character at a time. Setting text resets the
 * position. Update then adds one more leading character whenever 1/lettersPerSec real seconds have
 * passed, and marks the text done once the whole string is shown.
 */
using UnityEngine;

public class UILabelPrintText : MonoBehaviour {
    private UILabel myLabel;

    // OPTIONS //
    public float lettersPerSec = 80f;

    // STATE //
    private string _targetText;
    private int charCount = 0;

    // SERVICE //
    private float lastLetter = float.MinValue;
    private bool done;

    // PROPERTIES //
    public string text
    {
        get { return this._targetText; }
        set { this.SetText(value); }
    }
	
    // LIFECYCLE //
	void Start () {
        myLabel = this.gameObject.GetComponent<UILabel>();
	}

    // UTILS //
    private void SetText(string text)
    {
        _targetText = text;
        charCount = 0;
        // Resetting to MinValue lets the first letter appear on the next Update without waiting.
        lastLetter = float.MinValue;
        done = false;
    }

    // TICK //
	void Update () {
        if (!done && Time.realtimeSinceStartup - lastLetter > (1f / lettersPerSec))
        {
            lastLetter = Time.realtimeSinceStartup;

            // At the default 80 letters per second, a 40-character string takes about half a
            // second.
            if (charCount < _targetText.Length)
            {
                charCount++;
                myLabel.text = _targetText.Substring(0, charCount);
            }
            else
            {
                done = true;
            }
        }
	}
}
