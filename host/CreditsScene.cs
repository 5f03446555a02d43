// The credits: lines of the credits text scroll up in a draggable panel; the close button goes back.
using UnityEngine;

static class CreditsScene
{
	public static void Build()
	{
		Transform ui = Ui.UiRoot();
		Ui.Input();
		GameObject panel = Ui.Go("CreditsPanel", ui);
		panel.AddComponent<UIPanel>().clipSize = new Vector2(Screen.width, Screen.height);
		var drag = panel.AddComponent<UIDraggablePanel>();
		var grid = Ui.Add<UIGrid>("CreditsGrid", panel.transform);
		grid.arrangement = UIGrid.Arrangement.Vertical;
		grid.cellHeight = 40;
		var credits = grid.gameObject.AddComponent<CreditsGrid>();
		credits.dragPanel = drag;
		credits.creditsFile = (TextAsset)Resources.Load("Credits", typeof(TextAsset));
		credits.labelPrefab = Ui.Prefab<UILabel>("CreditsLine");
		Ui.Box(Ui.Go("CloseButton", ui, 450, 330).transform);
		Ui.Go("TestCredits").AddComponent<TestCredits>();
	}
}
