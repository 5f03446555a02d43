/// <summary>
/// Whether an ability takes no target or a unit.
/// </summary>
public enum AbilityTarget
{
	TargetsNone,
	TargetsUnit
}
