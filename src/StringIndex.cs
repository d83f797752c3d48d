/// <summary>
/// Ids into config/data/strings.txt that code names.
/// </summary>
public enum StringIndex
{
	NOTIFICATION_ENERGY_TAG = 100,
	NOTIFICATION_ENERGY = 101,
	NOTIFICATION_ENERGY_BODY = 102,
}
