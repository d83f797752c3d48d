/// <summary>
/// Side a piece moves from (see ElementBase.Move).
/// </summary>
public enum DIRECTION
{
	LEFT,
	RIGHT,
	UP,
	DOWN
}
