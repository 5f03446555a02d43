/// <summary>
/// Damage kinds: none, physical, elemental, spiritual, siege.
/// </summary>
public enum MEDamageType
{
	None,
	Physical,
	Elemental,
	Spiritual,
	Siege
}
