/// <summary>
/// Level modes (MainController.goalType, from Lua) and goal piece types (GOAL.type); the numbers are the Lua ones.
/// </summary>
public enum GOALTYPE
{
	G_TYPE_ORDERS = 1,
	G_TYPE_STEP = 2,
	G_TYPE_TIME = 3,
	G_TYPE_BOSS = 4,
	G_TYPE_CONVEY = 5,
	G_TYPE_ROLE = 1,
	G_TYPE_ICE = 11,
	G_TYPE_BISCUIT = 13,
	G_TYPE_CHOCOLATE = 61,
}
