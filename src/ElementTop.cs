/*
 * Top piece sitting over a cell, which a moving Element may carry. AddMove counts it into
 * CurrentlyMovingElements on its first queued step and sets mx,my to the destination at once.
 * OnRemove destroys the parent object and gives that count back. Cascades are reported through
 * onTopCascade, CanCascadeBy checks only the role, and Start plays the def sprite animation once.
 */
using UnityEngine;
using System.Collections.Generic;

public class ElementTop : ElementBase {
	public Transform root;
	[HideInInspector] public List<CMoveInfo> moveTargets = new List<CMoveInfo>();

	void Start() {
		mWgt = GetComponent<UIWidget>();
		root = transform.parent.transform;
		
		PlayAnimation("def", 12, false); 
	}
	
	public	void DoUpdate() {
		if (Mathf.Clamp01 (animator.GetCurrentAnimatorStateInfo (0).normalizedTime) == 1) {
			animator.enabled = false;
		}
	}

	public bool moving {
		get {
			return moveTargets.Count!=0;
		}
	}

	public bool CanCascadeBy(int type) {
		if (!mTripletRole.HasCascade(type)) {
			return false;
		}
		return true;
	}
	
	public override void  AddMove (CMoveInfo target){
		if (mDead)  {
			return;
		}
		if (moveTargets.Count == 0)  {
			GameController.CurrentlyMovingElements++;
		}
		moveTargets.Add(target);
		mx = target.dx;
		my = target.dy;
	}
	public	void	OnRemove() {
		DestroyObject(transform.parent.gameObject);
		// Balances the moving count taken by the first AddMove.
		if (moveTargets.Count>0) {
			GameController.CurrentlyMovingElements--;
		}
	}
	
	public	override void OnCascade () {
		GameController.onTopCascade.Call(new object[] { mTripletRole.type, mx, my, mCascadeType, mCascadeParam });
	}
	
	public	override void OnDisappear() {
		mToDelete = true;
	}
	public void PlayU3DAnimation(string name)
	{
		animator.enabled = true;
		animator.Play (name,0,0);
		animator.Update (0);
	}
}
