/*
 * Keeps a static table of MapGuideData keyed by map id and answers the per-step questions that
 * MapGuideView and GuideController ask while a guide runs. Lookups for an unknown map fall back to
 * empty arrays, and steps are counted from 1 throughout.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.com.tortaren.app.guide;

namespace Assets.Scripts.com.tortaren.app.guide
{
    public class MapGuideConfig :MonoBehaviour
	{
		/// <summary>
		/// Shared by all callers for the life of the process; no shown code removes entries.
		/// </summary>
		private static Dictionary<int,MapGuideData> _dic = new Dictionary<int, MapGuideData>();
	
		// holeGrid和limitGrid的数据格式是数组中的每个元素以逗号"，"分隔，数组间使用分号";"隔开
		public static void SetMapGuideData(int _mapID,int _num,string _isMoveRight,string _isClickNext,string holeGrid1, string holeGrid2,string holeGrid3,string holeGrid4 ,string holeGrid5, string holeGrid6,string limitGrid1, string limitGrid2,string limitGrid3,string limitGrid4 ,string limitGrid5, string limitGrid6){
			// The first registration for an id wins; later calls with the same id change nothing.
			MapGuideData data = getData(_mapID);
			if(data == null){
				// Per-step flags arrive as one comma list; for example, "1,0,1" gives step 2 the
				// flag "0".
				string[] tmpRight = _isMoveRight.Split(',');
				string[] tmpClick = _isClickNext.Split(',');
				data = new MapGuideData(_mapID,_num,tmpRight,tmpClick,holeGrid1,holeGrid2,holeGrid3,holeGrid4,holeGrid5,holeGrid6,limitGrid1,limitGrid2,limitGrid3,limitGrid4,limitGrid5,limitGrid6);
				_dic.Add(_mapID,data);
			}
		}
	
		public static MapGuideData getData(int mapID) {
			MapGuideData d; 
			_dic.TryGetValue(mapID, out d);
			return d;
		}
	
		/***
		 * 获取地图引导的带镂空区域的坐标数组
		 ***/
		public static Vector2[] GetHoleGrids(int sceneID,int step){
			Vector2[] tmpReturnArr;
			MapGuideData mapGuide = getData(sceneID);
			if(mapGuide != null){
				tmpReturnArr = mapGuide.GetHoleGrids(step);
			}else{
				tmpReturnArr = new Vector2[0];
			}
			return tmpReturnArr;
		}
	
		public static Vector2[] GetLimitGrids(int sceneID,int step){
			Vector2[] tmpReturnArr;
			MapGuideData mapGuide = getData(sceneID);
			if(mapGuide != null){
				tmpReturnArr = mapGuide.GetLimitGrids(step);
			}else{
				tmpReturnArr = new Vector2[0];
			}
			return tmpReturnArr;
		}
	
		public static int IsMoveRight(int sceneID,int step){
			int tmpReturnValue = 0;
			MapGuideData mapGuide = getData(sceneID);
			string[] tmpIsMoveRightArr;
			if(mapGuide != null){
				tmpIsMoveRightArr = mapGuide.isMoveRightArr;
			}else{
				tmpIsMoveRightArr = new string[1];
			}
			// Step is 1-based, and a step past the end of the list returns 0. For example, with
			// "1,0", step 1 gives 1 and step 3 gives 0.
			if(step <= tmpIsMoveRightArr.Length){
				tmpReturnValue = int.Parse(tmpIsMoveRightArr[step - 1]);
			}
			return tmpReturnValue;
		}
	
		public static int IsClickNext(int sceneID,int step){
			int tmpReturnValue = 0;
			MapGuideData mapGuide = getData(sceneID);
			string[] tmpIsClickNextArr;
			if(mapGuide != null){
				tmpIsClickNextArr = mapGuide.isClickNextArr;
			}else{
				tmpIsClickNextArr = new string[1];
			}
			// Same rule as IsMoveRight; a value of 1 makes MapGuideView advance the guide on a tap
			// of the stage panel.
			if(step <= tmpIsClickNextArr.Length){
				tmpReturnValue = int.Parse(tmpIsClickNextArr[step-1]);
			}
			return tmpReturnValue;
		}
	}
}
