/*
 * Main grid piece that queues moves, counts down to deletion after dying, and shows an effect
 * marker and a counter label held in its parent's children at index 2 and 3. AddMove counts the
 * piece into GameController.CurrentlyMovingElements on its first queued step and may lift the top
 * piece off its cell. LateUpdate drags that top piece along and puts it back on the grid when the
 * queue empties. OnCascade starts the shrink and effect timer once the layer reaches 0, DoUpdate
 * runs the countdowns, and OnRemove hands the piece back to the controller's cache.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//
//	Element is a object class which represend the single element in the slot.
//

public class Element : ElementBase {
	public	const	int	TYPE_NORMAL = 1;
	public	const	int	TYPE_ICE = 61;
	public	const	int TYPE_MEAT	= 11;
	public	const	int	TYPE_WOOD = 13;
	

	/// <summary>
	/// -1 means no effect; setting -1 hides the effect child that PlayAnimation shows for col or
	/// row.
	/// </summary>
	[HideInInspector] int mEffect = -1;
	public int effect { 
		get { return mEffect; }
		set { mEffect=value; if (mEffect==-1) {
				Transform eff = transform.parent.GetChild(2);
				eff.gameObject.SetActive(false);
				StopAnimation();
			} 
		} 
	}

	[HideInInspector]public int mbackx;		// the x position to back after move failed.
	[HideInInspector]public int mbacky;		// the y position to back after move failed.

	[HideInInspector] public int mCounter;
	/// <summary>
	/// True from OnCascade scheduling EffectInvoke until it runs, so OnRemove can fire it before
	/// CancelInvoke drops it.
	/// </summary>
	[HideInInspector] public bool mEffectInvoking;

	[HideInInspector] public List<CMoveInfo> moveTargets = new List<CMoveInfo>();

	public Transform  root;
	[HideInInspector] public float mTimeToDelete;
	[HideInInspector] public bool mCheckMoveStop = false;
	[HideInInspector] public bool mDropped = false;
	[HideInInspector] public int mFrameSN;
	[HideInInspector] public int mOldDepth;
	[HideInInspector] public int mSwapSN;
	[HideInInspector] public float mProtectTime;

	/// <summary>
	/// Top piece carried during a non-user move; it is off the grid until the move queue empties.
	/// </summary>
	[HideInInspector] ElementTop mTopFollowed;

	[HideInInspector]
	public bool protect { get { return mProtectTime>0; }
		set {
			if (value){
				mProtectTime = mTripletRole.deleteTime;
			}else{
				mProtectTime = 0;
			}
		}
	}

	/// <summary>
	/// Resets pooled state for reuse; mLayer ends at 0, not the base default of 1.
	/// </summary>
	public	void Clear() {
		mGuid = 0;
		mx = 0;
		my = 0;
		mCounter = 0;
		mDead = false;
		mToDelete = false;
		mLayer = 0;
		mTimeToDelete = 0;
		mEffect = -1;
		mCascadeType = 0;
		mCascadeParam = 0;
		moveTargets.Clear();
		mCheckMoveStop = false;
		mDropped = false;
		mEffectInvoking = false;
		mFrameSN = 0;
		mSwapSN = 0;
		mTopFollowed = null;
		mProtectTime = 0;
		animator.enabled = false;
		ani.namePrefix = String.Empty;
		ani.enabled = false;
		transform.localScale = Vector3.one;
	}

	void Start() {
		mWgt = GetComponent<UIWidget>();
		root = transform.parent.transform;
	}

	/// <summary>
	/// Runs after movement so the carried top copies this frame's position; once idle it takes this
	/// cell and is put back on the grid.
	/// </summary>
	public	void LateUpdate() {
		if (mTopFollowed != null) {
			mTopFollowed.root.localPosition = root.localPosition;
			if (!moving) {
				mTopFollowed.mx = mx;
				mTopFollowed.my = my;
				GameController.instObj.SetTopElement(mx, my, mTopFollowed);
				mTopFollowed = null;
			}
		}
	}

	public	void DoUpdate () {
		// Clamp turns any normalizedTime at or past 1 into 1, disabling the animator once the clip
		// has played through.
		if(Mathf.Clamp01 (animator.GetCurrentAnimatorStateInfo(0).normalizedTime) == 1) {
		   animator.enabled = false;
		}
			
		if (mDead && !mToDelete) {
			mTimeToDelete -= RealTime.deltaTime;
			// Deletion also waits for mEffect to be -1, so a pending effect fires first.
			if (mTimeToDelete<=0 && mEffect==-1) {
				mToDelete = true;
			}
		}

		if (mProtectTime>0) {
			mProtectTime -= RealTime.deltaTime;
			if (mProtectTime<0) {
				mProtectTime = 0;
			}
		}
	}

	public bool moving {
		get {
			return moveTargets.Count!=0;
		}
	}
	public bool  limitmove{
		get {
			if (mTripletRole.HasConstraint(Constraint.L_MOVE)) {
				return true;
			}
			if (GameController.instObj.HasTopConstraint(mx, my, Constraint.L_MOVE)) {
				return true;
			}
			return false;
		}
	}
	public bool canswap {
		get {
			if (mTripletRole.HasConstraint(Constraint.L_SWAP)) {
				return false;
			}
			if (GameController.instObj.HasTopConstraint(mx, my, Constraint.L_SWAP)) {
				return false;
			}
			return canmove;
		}
	}
	public bool  canmove{
		get {
			if (mTripletRole.HasConstraint(Constraint.L_MOVE)) {
				return false;
			}
			if (GameController.instObj.HasTopConstraint(mx, my, Constraint.L_MOVE)) {
				return false;
			}
			if (mDead) {
				return false;
			}
			return true;
		}
	}
	public	int	cascadeType {
		get { return mTripletRole.cascadetype; }
	}

	public	bool	canTriplet {
		get {
			if (GameController.instObj.HasTopConstraint(mx, my, Constraint.L_TRIPLET)) {
				return false;
			}
			if (mTripletRole.cascadetype == 0) {
				return false;
			}
			if (mDead) {
				return false;
			}
			if (moving || mCheckMoveStop) {
				return false;
			}
			// A newer swap stamp than the controller's, e.g. 5 against 4, keeps the piece out of
			// triplets.
			if (mSwapSN>GameController.instObj.mSwapSN) {
				return false;
			}
			return true;
		}
	}

	/// <summary>
	/// A top piece accepting the type wins outright; otherwise the role must accept it and no top
	/// constraint with the same value may block it.
	/// </summary>
	public bool CanCascadeBy(int type) {
		if (GameController.instObj.CanTopCascadeBy(mx, my, type)) {
			return true;
		}

		if (!mTripletRole.HasCascade(type)) {
			return false;
		}
		if (GameController.instObj.HasTopConstraint(mx, my, type)) {
			return false;
		}
		return true;
	}

	public override void  AddMove (CMoveInfo target){
		if (mDead)  {
			return;
		}
		if (moveTargets.Count==0) {
			GameController.CurrentlyMovingElements++;
			if (!target.usermove) {
				ElementTop top = GameController.instObj.GetElementTop(mx, my);
				if (top!=null && !top.mDead && !top.mTripletRole.HasConstraint(Constraint.L_MOVE)) {
					mTopFollowed = top;
					GameController.instObj.SetTopElement(mx, my, null);
				}
			}
		}
		target.seq = GameController._moveSeq++;
		moveTargets.Add(target);
		// Non-user moves update mx,my at queue time, so the logical cell leads the visual one;
		// user moves keep the old cell.
		if (!target.usermove) {
			mx = target.dx;
			my = target.dy;
		}
		mCheckMoveStop = false;
	}

	public	override void OnDisappear()  {
	}

	public	void OnRemove() {
		// Fire a pending effect now because CancelInvoke below cancels the scheduled call.
		if (mEffectInvoking) {
			EffectInvoke();
		}
		transform.parent.gameObject.SetActive(false);
		CancelInvoke();
		if (moveTargets.Count>0) {
			GameController.CurrentlyMovingElements--;
			moveTargets.Clear();
		}
		GameController.instObj.AddElementCache(this);
	}

	public	void EffectInvoke() {
		mEffectInvoking = false;
		if (mEffect!=-1) {
			GameController.onEffectTrigger.Call(new object[] { mx, my, mEffect });
			mEffect = -1;
		}
	}

	public	override void OnCascade () {
		GameController.onCascade.Call(new object[] { mTripletRole.type, mTripletRole.role, mx, my, mCascadeType, mCascadeParam });
		// Only a fully stripped piece shrinks; e.g. deleteTime 0.5 and effectTime 0.4 fire the
		// effect at 0.2 s.
		if (mLayer==0) {
			mTimeToDelete = mTripletRole.deleteTime;
			TweenScale.Begin(transform.parent.gameObject, mTimeToDelete, Vector3.one * 0.6f);
			if (mEffect!=-1) {
				mEffectInvoking = true;
				float t = mTimeToDelete * mTripletRole.effectTime;
				Invoke("EffectInvoke", t);		
			}
		}
	}

	public void PlayU3DAnimation(string name)
	{
		animator.enabled = true;
		animator.Play (name,0,0);
		animator.Update (0);
	}

	public	int	counter {
		get { return mCounter; }
		set {
			mCounter = value;
			// Negative values clamp to 0, which hides the counter label child at index 3.
			if (mCounter<0) {
				mCounter = 0;
			}
			if (mCounter==0) {
				GameObject cnt = transform.parent.GetChild(3).gameObject;
				cnt.SetActive(false);
			} else {
				GameObject cnt = transform.parent.GetChild(3).gameObject;
				if (!cnt.activeSelf) {
					cnt.SetActive(true);
				}
				UILabel l = cnt.GetComponent<UILabel>();
				l.text = mCounter.ToString ();
			}
		}
	}

}
