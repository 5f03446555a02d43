// The battle scene "TestScene".
using UnityEngine;

static class BattleScene
{
	public static void Build()
	{
	}
}
