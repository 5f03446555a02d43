/*
 * Builds scrolling credits: on start it fills a UIGrid with seven blank labels, then one label per
 * text-asset line, and each frame drifts the draggable panel upward, shifting it by its bottom
 * edge once that edge passes a threshold.
 */
using System;
using UnityEngine;

public class CreditsGrid : MonoBehaviour
{
	UIGrid myGrid = null;
	public UILabel labelPrefab;
	public TextAsset creditsFile;
	public UIDraggablePanel dragPanel = null;
	UIPanel panel = null;
	// Use this for initialization
	void Start ()
	{
		myGrid = GetComponent<UIGrid>();
		panel = dragPanel.gameObject.GetComponent<UIPanel>();
		char[] delineators = new char[] {'\n'};
		// Split keeps empty entries, so blank lines still produce labels.
		string[] lines = creditsFile.text.Split (delineators);
		for (int i = 0; i < 7; ++i)
		{
			AddLabel(string.Empty);
		}
		foreach(var line in lines)
		{
			AddLabel(line);
		}
		myGrid.repositionNow = true;
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Scrolls 50 units per second, independent of frame rate.
		dragPanel.MoveRelative(new Vector3(0, Time.deltaTime * 50, 0));
		float bottom = dragPanel.bounds.center.y - dragPanel.bounds.extents.y;
		if(panel.transform.localPosition.y + bottom + 120 > 0){
			dragPanel.MoveRelative(new Vector3(0, bottom, 0));
		}
	}
	void AddLabel(string text){
		UILabel curLabel = Instantiate (labelPrefab) as UILabel;
		curLabel.text = text;
		curLabel.gameObject.AttachAndNormalize(myGrid.gameObject);
		curLabel.gameObject.transform.localScale = new Vector3(34, 34, 1);
	}
}
