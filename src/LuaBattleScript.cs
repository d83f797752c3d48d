/// <summary>
/// Battle calls for Lua: each tagged static becomes a Lua global of its name.
/// </summary>
public class LuaBattleScript
{
}
