/*
 * Declares small data holders for game logic: a two-axis offset, triplet records, drop records,
 * scheduled Lua callbacks, floating score labels and item-use info.
 */
using UnityEngine;
using LuaInterface;
using proto;

public struct DIROFFSET
{
    public int x;
    public int y;
    public DIROFFSET(int _x, int _y)
    {
        x = _x;
        y = _y;
    }
}

public class CTriplet
{
    public int x;
    public int y;

    public int xTriplet;
    public int xFrom;

    public int yTriplet;
    public int yFrom;

    public bool valid = true;

    public CTriplet()
    {
    }
}

public class DropRole
{
    public int x;
    public int type;
    public int role;
    public int layer;

    public DropRole()
    {
    }
}

public class ScheduleItem
{
    public bool valid;
    public int id;
    public float interval;
    public float remain;
    public int repeat;
    public LuaFunction cb;

    public ScheduleItem()
    {
    }
}

public class ScoreItem
{
    public bool valid;
    public int x;
    public int y;
    public int score;
    public UILabel label;
    public Animator ani;
    public ScoreItem()
    {
    }
}

public class UseItemInfo
{
    public int itemid;
    public LuaFunction cb;
    public bool useOnElement;
    public bool useOnSwap;
    public UseItemInfo()
    {
    }
    /// <summary>
    /// Disposes the Lua function and nulls it, so a second Clear does nothing; the other fields
    /// keep their values.
    /// </summary>
    public void Clear()
    {
        if (cb != null)
        {
            cb.Dispose();
            cb = null;
        }
    }
}
