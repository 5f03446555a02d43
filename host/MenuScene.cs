// The menu scene "OutOfGame" (build index 1): the campaign map and the armoury menus.
using UnityEngine;

static class MenuScene
{
	public static void Build()
	{
	}
}
