/*
 * Pairs a role uid with a scene object as a plain data holder.
 */
using System;
using LuaInterface;
using UnityEngine;
public class GoalAnimationItem{
	public Int32 roleuid;
	public GameObject obj;
}
