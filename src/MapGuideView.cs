/*
 * Draws one guide step on the overlay. It replaces the StagePanel content with the step's prefab,
 * starts the hand animation, and builds a mask texture whose transparent pixels let the board or a
 * UI element show through BackPanel. ShowMapGuide cuts holes at board cells from MapGuideConfig
 * and sets GameController._holeGrids, while ShowOtherGuide and the fixed scene cases cut one
 * rectangle through DrawRect. Each pixel of the 180 by 320 texture stands for 4 units of local
 * space, centred on the origin.
 */
using UnityEngine;
using Assets.Scripts.com.tortaren.app.guide;

public class MapGuideView : MonoBehaviour
{
	/// <summary>
	/// Created in Start and replaced by ShowOtherGuide; every draw writes into this one texture.
	/// </summary>
	private Texture2D maskTexture;
	private int width = 180;
	private int height =320;

	public MapGuideView ()
	{
	}
	void Start(){
		maskTexture = new Texture2D (width, height, TextureFormat.ARGB32, false);
	}
	public void ShowMapGuide(int sceneID,int step){
		Transform btnPanel = this.transform.Find ("StagePanel");
		Transform backPanel = this.transform.Find ("BackPanel");
		UIPanel uiPanel = backPanel.GetComponent<UIPanel> ();
		for(int i=0,n=btnPanel.childCount;i<n;i++){
			UnityEngine.GameObject.Destroy (btnPanel.GetChild (i).gameObject);
		}
		// The prefab path adds the scene and step; for example, scene 7 step 4 loads
		// gui/guide/stage7-4.
		GameObject stageObj = ResourceManager.inst.InstantiatePrefab ("gui/guide/stage"+sceneID + "-" + step, btnPanel, null);
		stageObj.SetActive (true);
		Transform handTrans = stageObj.transform.Find ("guidehand");

		if(handTrans != null){
			Animator handAnimController = handTrans.GetComponent<Animator>() ;
			if (MapGuideConfig.IsMoveRight(sceneID,step)==1){
				handAnimController.Play ("handmoveright");
			}else{
				handAnimController.Play ("handmovedown");
			}
		}

		Transform bgTransform = stageObj.transform.Find ("bg");
		// A step without a bg child gets no hole mask, and the first BackPanel child is hidden.
		if (bgTransform != null) {
			bgTransform.GetComponent<UISprite> ().alpha = 0;
			backPanel.GetChild (0).gameObject.SetActive (true);//设置遮罩
		
			UIPanel btnPanelUiPanel = btnPanel.GetComponent<UIPanel> ();
			// Steps flagged click-next advance on a tap of the stage panel; for other steps the
			// handler is cleared, so a handler set by an earlier step is removed.
			if(MapGuideConfig.IsClickNext(sceneID,step) == 1){
				UIEventListener.Get (btnPanelUiPanel.gameObject).onClick = delegate(GameObject button) {
					GuideController.CheckNextMapGuide();
				};

			}else{
				UIEventListener.Get (btnPanelUiPanel.gameObject).onClick = null;
			}
		}else{
			backPanel.GetChild (0).gameObject.SetActive (false);
		}
		Vector2[] tmpHoleGridArr = MapGuideConfig.GetHoleGrids(sceneID,step);
		if(bgTransform != null && tmpHoleGridArr.Length > 0){
			Vector2[] tmpLimitGridArr = MapGuideConfig.GetLimitGrids(sceneID,step);
			// When limit cells are given, they replace the hole cells for GameController, but the
			// mask is still cut from the hole cells.
			if(tmpLimitGridArr.Length > 0){
				GameController.instObj._holeGrids =tmpLimitGridArr;
			}else{
				GameController.instObj._holeGrids =tmpHoleGridArr;
			}
		
			//将相对于网格的地图改为相对于显示引导界面的相对坐标
			Vector2[] tmpNewHoleGridArr = new Vector2[tmpHoleGridArr.Length];
			int tmpIndex = 0;
			// Each cell goes from grid indices to board space through GetPos and TheBoard, then
			// into the root's local space, which is the space the pixel loop tests.
			foreach(Vector2 tmpGrid in tmpHoleGridArr){//将网格点的引导转换为之前的坐标
				Vector2 tmpPosition = GameController.GetPos((int)tmpGrid.x,(int)tmpGrid.y);
				Vector2 tmpPoint = GameController.instObj.TheBoard.TransformPoint(tmpPosition.x,tmpPosition.y, 0f);
				Vector2 point = transform.root.InverseTransformPoint(tmpPoint.x, tmpPoint.y, 0f);
				tmpNewHoleGridArr[tmpIndex++] = point;
			}
			// tmpPoint3, taken from the last cell, and tmpPoint4, taken from cell 0, are each
			// moved by half a cell; pixels outside the range between them stay opaque.
			Vector2 halfCell = new Vector2(GameController.gridSize*0.5f,GameController.gridSize*0.5f);//偏移值
			Vector2 tmpGetPos = GameController.GetPos(GameController.gridSize-1,GameController.gridSize-1);
			Vector2 tmpPoint2 = GameController.instObj.TheBoard.TransformPoint(tmpGetPos.x,tmpGetPos.y, 0f);
			Vector2 tmpPoint3 = transform.root.InverseTransformPoint(tmpPoint2.x, tmpPoint2.y, 0f);
			tmpPoint3 -= halfCell;
			
			tmpGetPos = GameController.GetPos(0,0);
			tmpPoint2 = GameController.instObj.TheBoard.TransformPoint(tmpGetPos.x,tmpGetPos.y, 0f);
			Vector2 tmpPoint4 = transform.root.InverseTransformPoint(tmpPoint2.x, tmpPoint2.y, 0f);
			tmpPoint4 += halfCell;
			
			// Only alpha is read by texture-mask clipping: 1 keeps BackPanel content and 0 cuts it
			// away.
			Color color = Color.black;
			int tmpHalfWidth = width/2;
			int tmpHalfHeight = height /2;
			float tmpHalfSize = GameController.gridSize*0.5f;
			for (int y= 0; y<height;y++){
				for (int x = 0; x < width; x++){
					bool isHole = false;
					int tmpX = x-tmpHalfWidth;
					int tmpY = y-tmpHalfHeight;
					// Converts a pixel to panel units: x runs from -360 to 356 and y from -640 to
					// 636. For example, pixel (100, 200) tests the point (40, 160).
					tmpX *= 4;
					tmpY *= 4;
					//判断是否为网格，alpha值要使布更改
					if(tmpX < tmpPoint3.x || tmpX > tmpPoint4.x || tmpY <tmpPoint3.y || tmpY > tmpPoint4.y){
						isHole = false;
					}else{
						foreach(Vector2 point in tmpNewHoleGridArr){
							// A pixel is a hole when it lies within half of gridSize of a cell
							// centre on both axes, which gives a square cut for each cell.
							if(Mathf.Abs(tmpX - point.x) <= tmpHalfSize && Mathf.Abs(tmpY - point.y) <= tmpHalfSize){
								isHole = true;
								break;
							}
						}
					}
					if(!isHole){
						color.a = 1f;
					}else{
						color.a = 0f;
					}
					maskTexture.SetPixel(x,y,color);
				}
			}
			// Apply uploads the written pixels; until it runs, the panel would clip with the
			// texture's earlier contents.
			maskTexture.Apply();
			uiPanel.clipTexture = maskTexture;
			// Going through None first makes the last assignment a change of mode, so the panel
			// takes up the new texture even when it was already masked.
			uiPanel.clipping = UIDrawCall.Clipping.None;
			uiPanel.clipping = UIDrawCall.Clipping.TextureMask;
		}else{
			
			uiPanel.clipping = UIDrawCall.Clipping.None;
			// Without holes, _holeGrids gets an empty array for these steps and null otherwise.
			// GuideController's close paths set null, and BossSkillGuide sets an empty array while
			// its guide shows.
			if (MapGuideConfig.IsClickNext(sceneID,step) == 1 || 
				sceneID == 5 || (sceneID==7 && step == 4) || (sceneID == 7 && step == 5) || (sceneID == 18 && step ==2) ) {
				GameController.instObj._holeGrids = new Vector2[0];
			}else{
				GameController.instObj._holeGrids = null;
			}
		}
		// Fixed scene steps then cut a rectangle over a UI element, overwriting the mask. Sizes
		// are total width and height, so 120 clears 60 units on each side of the centre.
		if(sceneID == 3 && step ==1){
			Vector3 temp = uiPanel.transform.InverseTransformPoint(BattleUI.instObj.boss.transform.position);
			DrawRect(uiPanel,bgTransform,temp,170,300);
		}
		else if(sceneID == 18 && step ==2){
			Vector3 temp = uiPanel.transform.InverseTransformPoint(BattleUI.instObj._UseItemPanels[2].position);
			DrawRect(uiPanel,bgTransform,temp,120,120);
		}
		else if(sceneID == 7 && step ==4){
			Vector3 temp = uiPanel.transform.InverseTransformPoint(BattleUI.instObj._UseItemPanels[0].position);
			DrawRect(uiPanel,bgTransform,temp,120,120);
		}
		else if(sceneID == 5 && step ==1){
			Vector3 temp = uiPanel.transform.InverseTransformPoint(BattleUI.instObj._UseItemPanels[1].position);
			DrawRect(uiPanel,bgTransform,temp,120,120);
		}
		else if(sceneID == 4 && step == 3){
			Vector3 temp = uiPanel.transform.InverseTransformPoint(BattleUI.instObj._SceneCounter.transform.position);
			DrawRect(uiPanel,bgTransform,temp,120,120);
		}
		//第15关
		else if(sceneID == 15 && step ==1){
			Vector3 temp = uiPanel.transform.InverseTransformPoint(BattleUI.instObj._SceneGoal[0].transform.position);
			temp.x+= 50; temp.y-=100;
			DrawRect(uiPanel,bgTransform,temp,200,180);
		}
		else if(sceneID == 7 && step ==6 || sceneID == 10 && step ==2 || sceneID == 3 && step == 2){
			Vector3 temp = uiPanel.transform.InverseTransformPoint(BattleUI.instObj._SceneGoal[0].transform.position);
			temp.y-=100;
			DrawRect(uiPanel,bgTransform,temp,120,120);
		}else if(sceneID == 3 && step ==3){
			Vector3 temp = uiPanel.transform.InverseTransformPoint(BattleUI.instObj._SceneGoal[0].transform.position);
			temp.y-=100;
			// With setOtherPixel false, only the rectangle is cleared; every other pixel keeps
			// what the texture held from the previous draw.
			DrawRect(uiPanel,bgTransform,temp,120,120,false);
		}
	}
	// _position,x，y坐标为中心点的值，_width,_height为与中心点的距离
	public void ShowOtherGuide(int sceneID,int step,Vector3 _position,int _width,int _height)
	{
		// A fresh texture each call, because this can run before Start has created one; the old one goes.
		if (maskTexture != null) Destroy (maskTexture);
		maskTexture = new Texture2D (width, height, TextureFormat.ARGB32, false);
		Transform btnPanel = this.transform.Find ("StagePanel");
		Transform backPanel = this.transform.Find ("BackPanel");
		for(int i=0,n=btnPanel.childCount;i<n;i++){
			UnityEngine.GameObject.Destroy (btnPanel.GetChild (i).gameObject);
		}
		GameObject stageObj = ResourceManager.inst.InstantiatePrefab ("gui/guide/stage"+sceneID + "-" + step, btnPanel, null);
		stageObj.SetActive (true);
		Transform handTrans = stageObj.transform.Find ("guidehand");
		
		if(handTrans != null){
			Animator handAnimController = handTrans.GetComponent<Animator>() ;
			handAnimController.Play ("guidehand");
		}
		UIPanel uiPanel = backPanel.GetComponent<UIPanel> ();
		Transform bgTransform = stageObj.transform.Find ("bg");
		if (bgTransform != null) {
			DrawRect(uiPanel,bgTransform,_position,_width,_height);
		}else{
			// Without bg the whole BackPanel is hidden, so no mask shows at all.
			backPanel.gameObject.SetActive (false);
		}
	}
	private void DrawRect(UIPanel bgPanel,Transform bgTransform,Vector3 _position,int _width,int _height,bool setOtherPixel = true){
		// The step's bg sprite is hidden once a rectangle is cut.
		bgTransform.gameObject.SetActive (false);	
		Color color = Color.black;
		int tmpHalfWidth = width/2;
		int tmpHalfHeight = height /2;
		for (int y= 0; y<height;y++){
			for (int x = 0; x < width; x++){
				int tmpX = x-tmpHalfWidth;
				int tmpY = y-tmpHalfHeight;
				tmpX *= 4;
				tmpY *= 4;
				// _width/2 uses integer division, so a width of 121 still clears 60 units on each
				// side. For example, a centre x of 40 with width 120 clears x from -20 to 100.
				if(tmpX >= _position.x - _width/2 && tmpX <= _position.x + _width/2 && tmpY >= _position.y - _height/2 && tmpY <=_position.y + _height/2 ){
					color.a = 0f;
					maskTexture.SetPixel(x,y,color);
					
				}else if(setOtherPixel == true){
					color.a = 1f;
					maskTexture.SetPixel(x,y,color);
				}
			}
		}
		maskTexture.Apply();
		bgPanel.clipTexture = maskTexture;
		bgPanel.clipping = UIDrawCall.Clipping.None;
		bgPanel.clipping = UIDrawCall.Clipping.TextureMask;
	}
}
