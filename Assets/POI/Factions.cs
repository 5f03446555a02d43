/// <summary>
/// Ownership side: -1 no owner, 0 player, 1 enemy.
/// </summary>
public enum Factions {
	UNOWNED = -1,
	PLAYER = 0,
	ENEMY = 1
}
