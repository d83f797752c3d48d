/*
 * Stores marker points per world map and picks the point for the player's current position on the
 * map being viewed.
 */
using System.Collections.Generic;
using UnityEngine;

public class MapPointDataManager {
	private static Dictionary<int,List<Vector3>> points = new Dictionary<int, List<Vector3>>();
	public static void Init(int map,int x,int y){
		if(!points.ContainsKey(map)){
			points.Add(map,new List<Vector3>());
		}
		points[map].Add(new Vector3(x,y,0));
	}

	public static List<Vector3> GetPointsByMap(int map){
		List<Vector3> list = new List<Vector3>();
		if(points.ContainsKey(map)){
			// Returns the stored list object itself, so caller changes reach the cache; an unknown
			// map gets a fresh empty list.
			list = points[map];
		}
		return list;
	}


	public static Vector3 GetCurrentPoint(){

		int id = (int)UserModel.level;

		// Steps back one level when the next world can be unlocked, the same rule as
		// GetCurrentWorldMap.
		if(WorldMapDataManager.CanUnlock((int)UserModel.OpenWorldID + 1)){
			id -= 1;
		}

		if(GameController.SceneID != 0 && WorldMapDataManager.GetWorldMapByLevel(GameController.SceneID) == (int)UserModel.currentWorldMap){
			id = GameController.SceneID;
		}

		int worldID = WorldMapDataManager.GetWorldMapByLevel(id);
		Vector3 pos = new Vector3();
		int viewID = (int)UserModel.currentWorldMap;
		List<Vector3> list = points[viewID];
		// When viewing an earlier world that is already opened, the marker goes to its last point.
		if(viewID != worldID && viewID < (int)UserModel.OpenWorldID){
			pos = list[list.Count - 1];
		}else{
			WorldMapData mapdata = WorldMapDataManager.GetData(viewID);
			for(int i=0;i<list.Count;i++){
				// Points run from the map's first level, so level first+2 uses point 2; no match
				// leaves the zero vector.
				if(i == id - mapdata.first){
					pos = list[i];
					break;
				}
			}
		}
		return pos;
	}
}
