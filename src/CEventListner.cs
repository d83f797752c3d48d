/*
 * Plain data record pairing an event id and counter with a Lua callback.
 */
using LuaInterface;
using UnityEngine;

public class CEventListner{


    public int             eventid;
    public int             counter;
    public LuaFunction callback;

}
