// Scene 0, the splash: MainSceneLoader moves on to the menu after four seconds; the store keeps itself
// across scenes.
using UnityEngine;

static class LoaderScene
{
	public static void Build()
	{
		Ui.Go("MainSceneLoader").AddComponent<MainSceneLoader>();
		Ui.Go("StoreManager").AddComponent<StoreManager>();
		Transform ui = Ui.UiRoot();
		var start = Ui.Box(Ui.Add<ButtonStartGame>("ButtonStartGame", ui, 0, -200), 200, 80);
		start.pleaseWait = Ui.Label("PleaseWait", ui, "", 0, -300);
	}
}
