/*
 * Plain record of one animation instance: ids, a hold time, an active flag, behaviours, the object
 * with its animators, and a Lua callback.
 */
using System;
using System.Collections.Generic;
using LuaInterface;
using UnityEngine;
public class U3DAnimationItem{
	public Int32 id;

	public Int32 effectid;

	public Int32 followid;

	public Single holdtime;

	public Boolean active;

	public List<Behaviour> modifies = new List<Behaviour>();

	public GameObject obj;
	public UISpriteAnimation spani;
	public Animator ani;

	public LuaFunction callback;
}
