/*
 * Groups an active flag with an object, its Animator and its position tween.
 */
using System;
using LuaInterface;
using UnityEngine;
public class PointAnimationItem{
	public Boolean active;
	public GameObject obj;
	public Animator ani;
	public TweenPosition tw;
}
