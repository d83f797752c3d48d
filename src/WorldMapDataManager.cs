/*
 * Keeps every world map by id, each covering a level range. It answers which world holds a level,
 * which world the player is on, the stars earned in a world or so far, a world's weakest level,
 * and whether a world can be unlocked. Stars come from BattleManager battles.
 */
using System.Collections.Generic;

public class WorldMapDataManager
{
	private static Dictionary<int,WorldMapData> maps = new Dictionary<int, WorldMapData>();
	public static void Init(int id,string name,int first,int last,string food,string map,int boss,int unlockstar)
	{
		WorldMapData data = new WorldMapData(id,name,first,last,food,map,boss,unlockstar);
		maps.Add(id,data);
	}

	public static WorldMapData GetData(int id){
		WorldMapData data;
		maps.TryGetValue(id,out data);
		return data;
	}

	public static List<WorldMapData> GetMaps(){
		List<WorldMapData> list = new List<WorldMapData>();
		foreach(KeyValuePair<int,WorldMapData> map in maps){
			list.Add(map.Value);
		}
		return list;
	}

	public static int GetCurrentWorldMap(){
		int id = (int)UserModel.level;
		if(CanUnlock((int)UserModel.OpenWorldID + 1)){
			id -= 1;
		}
		return WorldMapDataManager.GetWorldMapByLevel(id);
	}

	public static int GetWorldMapByLevel(int level){
		// Returns the first world whose range holds the level, or 1 when none does; a world
		// spanning 16 to 30 answers for level 20.
		int world = 1;
		foreach(KeyValuePair<int, WorldMapData> map in maps){
			if(map.Value.first <= level && map.Value.last >= level){
				world = map.Key;
				break;
			}
		}
		return world;
	}

	public static int GetStarByWorldMap(int worldID){
		int star = 0;
		WorldMapData data;
		maps.TryGetValue(worldID,out data);
		for(int i=data.first;i<=data.last;i++){
			Battle battle = BattleManager.GetBattleByLevel(i);
			if(battle != null){
				star += (int)battle.star;
			}
		}
		return star;
	}

	public static int GetLessStarLevel(int worldID){
		int starnum = 10000;
		WorldMapData data;
		maps.TryGetValue(worldID,out data);
		int minLevelByWorld = data.first;
		for(int i=data.first;i<=data.last;i++){
			Battle battle = BattleManager.GetBattleByLevel(i);
			// A level with no battle counts as not passed; ties keep the earliest level, since
			// only fewer stars replace it.
			if(battle == null && starnum > (int)StarProp.NOT_PASS){
				minLevelByWorld = i;
				starnum = (int)StarProp.NOT_PASS;
			}else if(battle != null && (int)battle.star < starnum){
				minLevelByWorld = i;
				starnum = (int)battle.star;
			}
		}

		return minLevelByWorld;
	}

	public static int GetAllGetStar(){
		int star = 0;
		WorldMapData data;
		maps.TryGetValue((int)UserModel.currentWorldMap,out data);
		// Counts from level 1, so this is the total up to the end of the viewed world.
		for(int i=1;i<=data.last;i++){
			Battle battle = BattleManager.GetBattleByLevel(i);
			if(battle != null){
				star += (int)battle.star;
			}
		}
		return star;
	}

	public static bool CanUnlock(int worldID){
		bool ret = false;
		// Unlockable when the id is at most the number of worlds, the player's level has reached
		// the world's first level, and the world lies beyond the opened one.
		if(worldID <= maps.Count){
			WorldMapData data = WorldMapDataManager.GetData(worldID);
			if((int)UserModel.level >= data.first && worldID > (int)UserModel.OpenWorldID){
				ret = true;
			}
		}
		return ret;
	}
}
