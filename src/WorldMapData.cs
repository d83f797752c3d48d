/// <summary>
/// A world's level range first to last inclusive, and the stars needed to unlock it.
/// </summary>
public class WorldMapData
{
	public int id;
	public string name;
	public int first;
	public int last;
	public string food;
	public string map;
	public int bossIndex;
	public int unlockstar;

	public WorldMapData(int _id,string _name,int _first,int _last,string _food,string _map,int _bossIndex,int _unlockstar)
	{
		id = _id;
		name = _name;
		first = _first;
		last = _last;
		food = _food;
		map = _map;
		bossIndex = _bossIndex;
		unlockstar = _unlockstar;
	}
}
