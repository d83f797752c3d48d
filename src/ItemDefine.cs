/// <summary>
/// Item ids as the Lua item data numbers them, and the sources written with item and energy changes.
/// </summary>
public static class ItemDefine
{
	public enum ItemIDDefind { MONEY_ID = 21, RMB_ID = 22, ENERGY_ID = 23, SMALL_BOTTLE_ID = 31, BOTTLE_ID = 32, BIG_BOTTLE_ID = 33 }
	public enum SkillIds { USE_KNIFE_ID = 41, EXPLODE_ONE_LINE_ID = 42, ROLE_SWAP_ID = 43, EXTRA_BLUE_BUBBLE_ID = 44, HIGH_SCORE_ID = 45, GOLD_BUBBLE_ID = 46 }
	public enum ItemSource { BUY_SYSTEM = 1, PASS = 2, IS_SIGN = 4 }
	public enum EnergySource { PRODUCT = 4 }
}
