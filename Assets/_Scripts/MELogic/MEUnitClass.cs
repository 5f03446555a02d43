/// <summary>
/// Unit categories: none, ordinary unit, tower and hero.
/// </summary>
public enum MEUnitClass
{
	None,
	Unit,
	Tower,
	Hero
}
