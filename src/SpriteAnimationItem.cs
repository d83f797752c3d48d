/*
 * Holds an active flag together with an atlas and a sprite animation.
 */
using System;
using LuaInterface;
using UnityEngine;

public class SpriteAnimationItem{
	public Boolean active;
	public UIAtlas atlas;
	public UISpriteAnimation ani;
}
