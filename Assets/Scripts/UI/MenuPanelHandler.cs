using UnityEngine;

/// <summary>
/// OnCloseButtonClicked is private but reachable by Unity SendMessage by name, so the name must not
/// change.
/// </summary>
public class MenuPanelHandler: MonoBehaviour 
{
	/// <summary>
	/// Called when the close button in our pane is clicked.
	/// </summary>
	private void OnCloseButtonClicked()
	{
		MEOutOfGame.instance.CloseMenu();
	}
	
}
