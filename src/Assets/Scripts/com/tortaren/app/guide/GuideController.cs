/*
 * Drives the in-battle tutorial overlays from static state. A map guide starts with showMapGuide,
 * which clears the overlay and registers OnBattleRound. Each BATTLE_ON_ROUND event, or a tap
 * routed from MapGuideView, then calls CheckNextMapGuide. That method advances _currentStep by the
 * MapGuideConfig data and asks MapGuideView to draw the step, or closes the guide once the steps
 * run out. Boss-skill guides take a separate path through _sceneid and OnBossRound, and
 * ShowOtherGuideStep draws free-form highlight rectangles unless the scene was skipped. The close
 * paths call CloseGuid and set GameController._holeGrids back to null.
 */
using UnityEngine;

namespace Assets.Scripts.com.tortaren.app.guide
{
	public class GuideController : MonoBehaviour
	{
		public GuideController ()
		{
		}
		/// <summary>
		/// Scene of the boss-skill guide, stored here because BossSkillGuide and OnSkipBossGuide
		/// run later from events and clicks.
		/// </summary>
		private static int _sceneid = 0;
		private static int currentSceneID = 0;
		/// <summary>
		/// Step of the map guide now showing; 0 means no step is shown yet, so the first advance
		/// shows step 1.
		/// </summary>
		private static int _currentStep = 0;
		/// <summary>
		/// Set per scene when the player skips; ShowOtherGuideStep returns early for a flagged
		/// scene. It is indexed by scene id, so ids must stay below MAX_STAGE_NUM.
		/// </summary>
		public static bool[] skipArr = new bool[UserModel.MAX_STAGE_NUM];

		/// <summary>
		/// Nothing is drawn here beyond clearing the overlay: step 1 appears on the first round
		/// event, when CheckNextMapGuide moves _currentStep from 0 to 1.
		/// </summary>
		public static void showMapGuide(int sceneID){
			currentSceneID = sceneID;
			InitGuidView ();
			EventDispatcher.Instance().addEventListener(ModuleEvent.BATTLE_ON_ROUND, OnBattleRound);
		}


		private static void InitGuidView(){
			CacheGUI.inst.OpenGuid ();
			Transform stagePanel = CacheGUI.inst.guidView.transform.Find ("StagePanel");
			// The skip button is found by name across the scene, so an active object called jump
			// must exist.
			UIEventListener.Get (GameObject.Find("jump").gameObject).onClick = OnSkipGuideClick ;
			// Destroy takes effect at the end of the frame, so childCount and GetChild(i) stay
			// stable through the loop.
			for(int i=0,n=stagePanel.childCount;i<n;i++){
				UnityEngine.GameObject.Destroy (stagePanel.GetChild (i).gameObject);
			}
			_currentStep = 0;
		}

		public static void SetBossSkillGuide(int SceneID){
			_sceneid = SceneID;
			// Scene 25 shows the boss guide at once; every other scene waits for the next round
			// event and checks again through OnBossRound.
			if (_sceneid != 25) {
				EventDispatcher.Instance ().addEventListener (ModuleEvent.BATTLE_ON_ROUND, OnBossRound);
			} else {
				BossSkillGuide();
			}
		}

		private static void BossSkillGuide(){
			int SceneID = _sceneid;
			Battle battle = BattleManager.GetBattleByLevel(SceneID);
			// A level with no saved battle counts as zero stars, so the guide shows until the
			// level is cleared with at least one star.
			int star = battle == null ? 0 : (int)battle.star;
			 if (star == 0) {
				// An empty array, not null, while this guide is up; every close path puts null
				// back.
				GameController.instObj._holeGrids = new Vector2[0];
				CacheGUI.inst.OpenGuid ();
				Transform stagePanel = CacheGUI.inst.guidView.transform.Find ("StagePanel");
				Transform backPanel =CacheGUI.inst.guidView.transform.Find ("BackPanel");
				UIPanel btnPanel = stagePanel.GetComponent<UIPanel> ();
				UIEventListener.Get (GameObject.Find("jump").gameObject).onClick = OnSkipBossGuide ;
				for(int i = 0 , n = stagePanel.childCount ; i<n;i++){
					UnityEngine.GameObject.Destroy (stagePanel.GetChild (i).gameObject);
				}
				GameObject stageObj = ResourceManager.inst.InstantiatePrefab ("gui/guide/stage" + SceneID, stagePanel, null);
				if(SceneID ==3){
					backPanel.GetComponent<UIPanel>().clipping = UIDrawCall.Clipping.None;
				}
				stageObj.SetActive (true);
				stageObj.transform.Find ("bg").GetComponent<UISprite> ().width = backPanel.transform.Find ("bg").GetComponent<UISprite> ().width;
				// The round listener stays registered while this guide is up, so each further
				// round rebuilds it until this tap or the jump button closes it. Scene 25 never
				// added the listener, so there is nothing to remove.
				UIEventListener.Get (btnPanel.gameObject).onClick = delegate(GameObject button) {
					GameController.instObj._holeGrids = null;
					CacheGUI.inst.CloseGuid();
					if(SceneID!=25){
						EventDispatcher.Instance ().removeEventListener (ModuleEvent.BATTLE_ON_ROUND, OnBossRound);
					}
				};
			} else if (SceneID != 25) {
				// No guide to close, so the round listener goes now.
				EventDispatcher.Instance ().removeEventListener (ModuleEvent.BATTLE_ON_ROUND, OnBossRound);
			}
		}
		private static void OnSkipBossGuide(GameObject btn){
			GameController.instObj._holeGrids = null;
			CacheGUI.inst.CloseGuid();
			if(_sceneid!=25){
				EventDispatcher.Instance ().removeEventListener (ModuleEvent.BATTLE_ON_ROUND, OnBossRound);
			}
		}

		//玩家点击跳过
		private static void OnSkipGuideClick(GameObject btn){
			// Besides closing, this marks the scene in skipArr, so its later ShowOtherGuideStep
			// calls do nothing.
			EventDispatcher.Instance ().removeEventListener (ModuleEvent.BATTLE_ON_ROUND, OnBattleRound);
			CacheGUI.inst.CloseGuid ();
			if(GameController.instObj != null)
				GameController.instObj._holeGrids = null;

			skipArr[currentSceneID] = true;
			// In scenes 5, 7 and 18, CheckNextMapGuide may have raised one item panel above the
			// mask; these are the normal values it is put back to.
			if(currentSceneID == 5 || currentSceneID ==7 || currentSceneID ==18){
				for (int i = 0; i < 3; i++) {
					BattleUI.instObj._UseItemPanels[i].GetChild(0).GetComponent<UIPanel>().sortingOrder = 0;
					BattleUI.instObj._UseItemPanels[i].GetChild(0).GetComponent<UIPanel>().depth = 10;
				}
			}

		}

		private static void OnBossRound(EventBase e){
			BossSkillGuide ();
		}

		//战斗回合结束切换下一步
		public static void OnBattleRound(EventBase e){
			CheckNextMapGuide ();
		}
		//版边检查
		public static void CheckNextMapGuide(){
			MapGuideData mapguide = MapGuideConfig.getData (currentSceneID);
			// Advances only when the scene has guide data, the next step is within num, and
			// BattleUI allows it; otherwise the guide closes and stops listening.
			if (mapguide != null && _currentStep + 1 <= mapguide.num &&
				BattleUI.showNextGuide) {
	  
				// Jumps: scene 5 goes from step 1 to 4, scene 7 from 4 to 6, and scene 18 from 2
				// to 4; every other case steps by one. The jump checks read
				// MainController.SceneID, while the data lookup uses currentSceneID.
				if (MainController.SceneID == 5 && _currentStep == 1) {//地图5的第四步
					_currentStep += 3;
					ShowMapGuideStep (currentSceneID, _currentStep);
				} else if ((MainController.SceneID == 7 && _currentStep == 4) ||
				    (MainController.SceneID == 18 && _currentStep == 2)) {
					_currentStep += 2;
					ShowMapGuideStep (currentSceneID, _currentStep);
				} else {
					_currentStep++;
					ShowMapGuideStep (currentSceneID, _currentStep);
				}
			} else {
				EventDispatcher.Instance ().removeEventListener (ModuleEvent.BATTLE_ON_ROUND, OnBattleRound);
				CacheGUI.inst.CloseGuid ();
				GameController.instObj._holeGrids = null;
			}
			// Tested after the step changes: all three item panels go back under the normal UI, then
			// the one for the step now showing is raised above the mask.
			if(currentSceneID == 5 || currentSceneID ==7 || currentSceneID ==18){
				for (int i = 0; i < 3; i++) {
					BattleUI.instObj._UseItemPanels[i].GetChild(0).GetComponent<UIPanel>().sortingOrder = 0;
					BattleUI.instObj._UseItemPanels[i].GetChild(0).GetComponent<UIPanel>().depth = 10;
				}
			}
			// Example: in scene 5 at step 1, item panel 1 is lifted to sortingOrder 100 and depth
			// 99. On the next advance the step becomes 4, the reset above lowers the panel, and no
			// branch raises it again.
			if(MainController.SceneID == 5 && _currentStep == 1){
				BattleUI.instObj._UseItemPanels[1].GetChild (0).GetComponent<UIPanel> ().sortingOrder = 100;
				BattleUI.instObj._UseItemPanels[1].GetChild (0).GetComponent<UIPanel> ().depth = 99;
			}
			if(MainController.SceneID == 7 && _currentStep == 4){
				BattleUI.instObj._UseItemPanels[0].GetChild (0).GetComponent<UIPanel> ().sortingOrder = 100;
				BattleUI.instObj._UseItemPanels[0].GetChild (0).GetComponent<UIPanel> ().depth = 99;
			}
			if(MainController.SceneID == 18 && _currentStep == 2){
				BattleUI.instObj._UseItemPanels[2].GetChild (0).GetComponent<UIPanel> ().sortingOrder = 100;
				BattleUI.instObj._UseItemPanels[2].GetChild (0).GetComponent<UIPanel> ().depth = 99;
			}
		}
		/// <summary>
		/// Reopens the overlay each time, so a guide hidden by HideGuide(false) comes back on the
		/// next round.
		/// </summary>
		public static void ShowMapGuideStep(int tmpSceneID,int tmpCurrentStep){
			CacheGUI.inst.OpenGuid ();
			CacheGUI.inst.guidView.GetComponent<MapGuideView> ().ShowMapGuide (tmpSceneID, tmpCurrentStep);
		}

		public static void ShowOtherGuideStep(int sceneID,int step,Vector3 _position,int _width,int _height)
		{
			if (skipArr [sceneID]) {
				return;
			}
			currentSceneID = sceneID;
			// InitGuidView also resets _currentStep to 0, so a map guide on this scene starts
			// again from its first step.
			InitGuidView ();
			if (CacheGUI.inst.guidView != null) {
				CacheGUI.inst.guidView.GetComponent<MapGuideView> ().ShowOtherGuide (sceneID,step,_position,_width,_height);
			}
		}

		/// <summary>
		/// With removeRoundEvent false the OnBattleRound listener stays, so the next round event
		/// calls CheckNextMapGuide and the map guide reappears at its next step.
		/// </summary>
		public static void HideGuide(bool removeRoundEvent = true){
			if (removeRoundEvent) {
				EventDispatcher.Instance ().removeEventListener (ModuleEvent.BATTLE_ON_ROUND, OnBattleRound);
			}
			CacheGUI.inst.CloseGuid ();
			if(GameController.instObj != null){
				GameController.instObj._holeGrids = null;
			}
		}
	}
		
	
}
