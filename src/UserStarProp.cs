/// <summary>
/// Sign-in source codes kept in the user log; free of the literal codes callers pass.
/// </summary>
public enum UserStarProp
{
	ADD_ENERGY = 4,
	SIGN_RMB = 11,
	SIGN = 12,
	SIGN_MONEY = 18
}
