/*
 * Groups star-award rows by id. Init appends a row and creates the id's list on first use;
 * getawarddata returns that list, or null for an id never added.
 */
using System.Collections.Generic;

public class StarsawardManager
{
	private static Dictionary<int,List<Starsaward>> awards = new Dictionary<int, List<Starsaward>>();
	/// <summary>
	/// Adds one award row to those of id.
	/// </summary>
	public static void Init(int id, int level, int itemID, int num, int stars)
	{
		List<Starsaward> list = getawarddata(id);
		if(list == null){
			list = new List<Starsaward>();
			awards.Add(id,list);
		}
		list.Add(new Starsaward(id,level,itemID,num,stars));
	}
	public static List<Starsaward> getawarddata(int id){
		List<Starsaward> list;
		awards.TryGetValue(id,out list);
		return list;
	}
}
