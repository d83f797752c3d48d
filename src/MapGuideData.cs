/*
 * Holds one map's guide: its step count, its per-step flag strings and, for steps 1 to 6, the
 * cells to cut holes at and the cells play is limited to. The constructor parses the cell strings
 * once, turning 1-based text coordinates into 0-based Vector2 values. The getters return an empty
 * array for any step without data, so callers never see null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.com.tortaren.app.guide;

public class MapGuideData
{
	public int mapID;
	public int num;
	public string[] isMoveRightArr = new string[6];
	public string[] isClickNextArr = new string[6];
//地图需要引导的网格，HashMap,key为引导的步骤
	private Dictionary<int,UnityEngine.Vector2[]> _holeDic = new Dictionary<int, UnityEngine.Vector2[]>();
//限制玩家只能移动指定网格
	private Dictionary<int,Vector2[]> _limitDic = new Dictionary<int, Vector2[]>();

	public MapGuideData (int _mapID,int _num,string[] _isMoveRightArr,string[] _isClickNextArr,string holeGrid1, string holeGrid2,string holeGrid3,string holeGrid4 ,string holeGrid5, string holeGrid6,string limitGrid1, string limitGrid2,string limitGrid3,string limitGrid4 ,string limitGrid5, string limitGrid6)
	{
		mapID = _mapID;
		num = _num;
		isMoveRightArr = _isMoveRightArr;
		isClickNextArr = _isClickNextArr;
	
		// Only steps 1 to 6 can carry cells; a null string leaves that step out of the dictionary.
		ParseHoleGrid (1, holeGrid1);
		ParseHoleGrid (2, holeGrid2);
		ParseHoleGrid (3, holeGrid3);
		ParseHoleGrid (4, holeGrid4);
		ParseHoleGrid (5, holeGrid5);
		ParseHoleGrid (6, holeGrid6);
		ParseLimitGrid (1,limitGrid1);
		ParseLimitGrid (2,limitGrid2);
		ParseLimitGrid (3,limitGrid3);
		ParseLimitGrid (4,limitGrid4);
		ParseLimitGrid (5,limitGrid5);
		ParseLimitGrid (6,limitGrid6);
	}
	public void ParseHoleGrid(int step,string holeStr)
	{
		if (holeStr != null) {
			// Cells are split on ';' and coordinates on ','. For example, "2,3;4,5" becomes (1,2)
			// and (3,4). An empty string reaches float.Parse and throws.
			string[] gridStrs = holeStr.Split (';');
			UnityEngine.Vector2[] holeGrids = new UnityEngine.Vector2[gridStrs.Length];
			for (int i =0;i<gridStrs.Length;i++){
				string[] coords = gridStrs[i].Split(',');
				holeGrids[i] = new UnityEngine.Vector2(float.Parse(coords[0])-1,float.Parse(coords[1])-1);
			}
			// Each step key is added once, because the constructor passes each step from 1 to 6 a
			// single time.
			_holeDic.Add (step, holeGrids);
		}
	}
	public void ParseLimitGrid(int step,string limitStr)
	{
		if (limitStr != null) {
			string[] gridStrs = limitStr.Split (';');
			Vector2[] limitGrids = new Vector2[gridStrs.Length];
			for (int i =0;i<gridStrs.Length;i++){
				string[] coords = gridStrs[i].Split(',');
				limitGrids[i] = new Vector2(float.Parse(coords[0])-1,float.Parse(coords[1])-1);
			}
			_limitDic.Add (step, limitGrids);
		}
	}

	public Vector2[] GetHoleGrids(int step){
		Vector2[] holeGrids;
		_holeDic.TryGetValue(step, out holeGrids);
		// An absent step gives a new empty array, which callers test by Length.
		if (holeGrids == null) {
			holeGrids = new Vector2[0];
		}
		return holeGrids;
	}

	public Vector2[] GetLimitGrids(int step){
		Vector2[] limitGrids;
		_limitDic.TryGetValue(step, out limitGrids);
		if (limitGrids == null) {
			limitGrids = new Vector2[0];
		}
		return limitGrids;
	}
}
