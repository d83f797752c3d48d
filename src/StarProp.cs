/// <summary>
/// Star value of a level that has not been passed.
/// </summary>
public enum StarProp
{
	NOT_PASS = 0
}
