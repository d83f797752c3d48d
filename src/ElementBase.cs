/*
 * Base for bottom, main and top pieces, holding the grid cell, layer count, death flags, role and
 * sprite helpers. A hit goes through Cascade, which records the cause and lowers the layer via
 * AddLayerCount; that marks the piece dead at 0 and calls the subclass OnCascade. Cascade then
 * plays the goal and break animations, and the break callback calls OnDisappear for dead pieces.
 * The Move overloads, UserMove, PortTo and RotTo only build CMoveInfo steps and hand them to the
 * subclass AddMove.
 */
using UnityEngine;

public abstract class ElementBase: MonoBehaviour {
	[HideInInspector] public int mLayer = 1;

	public Animator animator;
	public UISpriteAnimation ani;
	public	abstract void AddMove (CMoveInfo target);
	public	abstract void OnCascade();
	public	abstract void OnDisappear();
	
	private	Transform mTrans;
	protected UIWidget mWgt;

	[HideInInspector] public Transform cachedTransform {
		get {
			if (mTrans == null) mTrans = transform;
			return mTrans;
		}
	}

	[HideInInspector] public int mGuid;		// the sequence number
	[HideInInspector] public int mx;		// the x position in the slot.
	[HideInInspector] public int my;		// the y position in the slot.
	
	[HideInInspector] public bool mDead;		// slot is cutting
	[HideInInspector] public bool mToDelete;		// slot is cutting

	[HideInInspector] public int mCascadeType;
	[HideInInspector] public int mCascadeParam;

	[HideInInspector] public TripletRole mTripletRole;
	
	public UISpriteAnimation PlayAnimation(string anim, int framerate = 12, bool looped = false) {
		if (ani==null) {
			return null;
		}
		
		string oldPrefix = ani.namePrefix;
		ani.namePrefix = anim;
		
		// No frames for the new prefix: restore the old one and report failure with null.
		if (ani.frames==0) {
			ani.namePrefix = oldPrefix;
			return null;
		}

		ani.enabled = true;  
		ani.framesPerSecond = framerate;
		ani.loop = looped;
		ani.ResetToBeginning();
		ani.Play();
		if ((anim=="col") || (anim=="row")) {
			Transform eff = transform.parent.GetChild(2);
			eff.gameObject.SetActive(true);
			// The column effect is rotated 90 degrees; the row effect keeps its default rotation.
			if (anim[0]=='c') {
				eff.localRotation = Quaternion.Euler(0, 0, 90);
			} else {
				eff.localRotation = Quaternion.identity;
			}
		}
		if (!looped) {
			ani.mCallback += () => {
				if (mDead) {
					return;
				}
				StopAnimation();
			};
		}
		return ani;
	}

	public	void	StopAnimation(bool own = true) {
		if (own) {
			ani.enabled = false;  
		}
		// Layered roles use the sprite named defrole followed by the layer number, applied only if
		// the atlas has it.
		if (mTripletRole.layer >= 1) {
			UISprite sp = gameObject.GetComponent<UISprite>();
			string name = string.Format("{0}{1}", mTripletRole.defrole, mLayer);
			
			UISpriteData sprite = sp.atlas.GetSprite(name);
			if (sprite!=null) {
				sp.spriteName = name;
				
				mWgt.width = GameController.gridSize;
				mWgt.height = GameController.gridSize;
			}
		}
	}
	
	public	void	BreakAnimation() {
		UISpriteAnimation breakAni = null;
		// Use the role's own remove sprites when present, else the controller's CascadeAtlas.
		if (mTripletRole.atlas.GetSprites("remove")==null) {
			breakAni = GameController.instObj.PlaySpriteAnimation(mx, my, GameController.instObj.CascadeAtlas, "remove");
		} else {
			breakAni = GameController.instObj.PlaySpriteAnimation(mx, my, mTripletRole.atlas, "remove");
		}
		// Without an animation a dead piece disappears at once; otherwise the callback does it
		// when the animation ends.
		if (breakAni==null) {
			if (mDead) {
				OnDisappear();
			}
			return;
		}
		breakAni.mCallback += () => {
			if (mDead) {
				OnDisappear();
				return;
			}
			if (mLayer>0) {
				StopAnimation(false);
			}
		};
		
	}
	
	public	void	AddLayerCount(int param) {
		if (mDead) {
			return;
		}
		// Clamp at 0; e.g. layer 1 with param -1 gives 0, marks the piece dead and, in Element,
		// starts deletion via OnCascade.
		mLayer += param;
		if (mLayer<0) {
			mLayer = 0;
		}
		if ((mLayer==0) && !mDead) {
			mDead = true;
		}

		if (param<0) {
			mTripletRole.AddCascadeCount();
		}
		mTripletRole.OnEvent(mx, my, UserEvent.E_LAYERCHANGE, mLayer);
		this.OnCascade();

		if (!mDead && (mTripletRole.layer >= 1)) {
			UISprite sp = gameObject.GetComponent<UISprite>();
			sp.spriteName = string.Format("{0}{1}", mTripletRole.defrole, mLayer);
		}
	}
	
	public	void	Cascade(int bytype, int param) {
		// Set the cause before AddLayerCount so OnCascade reports it.
		mCascadeType = bytype;
		mCascadeParam = param;
		AddLayerCount(-1);
		GameController.instObj.GoalAnimation(mx, my, mTripletRole);
		BreakAnimation();
	}

	public	int		GetLayerCount() {
		return mLayer;
	}

	public	void	Move(int sx, int sy, DIRECTION direction, int Slots = 1)
	{
		CMoveInfo target = new CMoveInfo();
		target.fx = sx;
		target.fy = sy;
		// e.g. from (3,4), LEFT with 2 slots gives (5,4) and DOWN gives (3,6); any other direction
		// leaves dx,dy at 0.
		if (direction == DIRECTION.LEFT)
		{
			target.dx = sx + Slots;
			target.dy = sy;
		}
		if (direction == DIRECTION.RIGHT)
		{
			target.dx = sx - Slots;
			target.dy = sy;
		}
		if (direction == DIRECTION.DOWN)
		{
			target.dx = sx;
			target.dy = sy + Slots;
		}
		if (direction == DIRECTION.UP)
		{
			target.dx = sx;
			target.dy = sy - Slots;
		}
		AddMove(target);
	}

	//
	// Move out the slot.
	//
	public	void	MoveOut(Vector3 pos) {
	}

	//
	// Move to position.
	//
	public	void	Move(int sx, int sy, int dx, int dy) {
		CMoveInfo target = new CMoveInfo();
		target.fx = sx;
		target.fy = sy;
		target.dx = dx;
		target.dy = dy;
		AddMove(target);
	}
	
	//
	// Move to position.
	//
	public	void	Move(int dx, int dy) {
		CMoveInfo target = new CMoveInfo();
		
		// -1 marks the source as unset.
		target.fx = -1;
		target.fy = -1;
		target.dx = dx;
		target.dy = dy;
		AddMove(target);
	}

	//
	// User move the element to next position.
	//
	public	void	UserMove(int dx, int dy) {
		CMoveInfo target = new CMoveInfo();
		
		target.fx = -1;
		target.fy = -1;
		target.dx = dx;
		target.dy = dy;
		// Marked as a user move, so Element keeps mx,my and carries no top piece.
		target.usermove = true;
		AddMove(target);
	}

	public void PortTo(int sx, int sy, int dx, int dy) {
		// Across columns: step one row down at the source, then one row down into the target, e.g.
		// (1,5) to (4,0) queues (1,5)->(1,6) and (4,-1)->(4,0).
		if (sx != dx) {
			CMoveInfo target = new CMoveInfo ();
			target.fx = sx;
			target.fy = sy;
			target.dx = sx;
			target.dy = sy + 1;
			target.portal = true;

			CMoveInfo target2 = new CMoveInfo ();
			target2.fx = dx;
			target2.fy = dy - 1;
			target2.dx = dx;
			target2.dy = dy;
			target2.portal = true;

			AddMove (target);
			AddMove (target2);
		} else {
			CMoveInfo target2 = new CMoveInfo ();
			target2.fx = sx;
			target2.fy = sy;
			target2.dx = dx;
			target2.dy = dy;
			target2.portal = true;
			AddMove (target2);
		}
		mWgt.depth = 1;
	}

	//
	// User move the element to next position.
	//
	public	void	RotTo(int dx, int dy) {
		CMoveInfo target = new CMoveInfo();
		
		target.fx = mx;
		target.fy = my;
		target.dx = dx;
		target.dy = dy;
		target.usermove = true;
		AddMove(target);
	}
}
