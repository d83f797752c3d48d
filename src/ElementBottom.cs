/*
 * Bottom piece under a cell: AddMove ignores moves, OnCascade reports through onBottomCascade and
 * hides the piece once dead, OnDisappear only flags deletion, and OnRemove destroys the object.
 */
using UnityEngine;

public class ElementBottom : ElementBase {
	void Start() {
		mWgt = GetComponent<UIWidget>();

		mDead = false; 
	}

	public	void DoUpdate () {
	}

	public override void OnDisappear() {
		mToDelete = true;
	}

	public	void OnRemove() {
		DestroyObject(gameObject);
	}

	public	override void OnCascade () {
		GameController.onBottomCascade.Call(new object[] { mTripletRole.type, mx, my, mCascadeType, mCascadeParam });
		if (mDead) {
			gameObject.SetActive(false);
		}
	}

	public	override void  AddMove (CMoveInfo target){
	}

	public void PlayU3DAnimation(string name)
	{
		animator.enabled = true;
		animator.Play (name,0,0);
		animator.Update (0);
	}
}
