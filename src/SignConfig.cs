/*
 * Holds each sign-in day's reward list by day index. SetSignData appends one reward and creates
 * the day's list on first use; getData returns null for unconfigured days.
 */
using System.Collections.Generic;
using UnityEngine;

public class SignConfig : MonoBehaviour {
	
	private static Dictionary<int,List<RewardData>> _dic = new Dictionary<int, List<RewardData>>();
	
	public static void SetSignData(int index,int type,int num) {
		List<RewardData> list = getData(index);
		if(list == null){
			list = new List<RewardData>();
			_dic.Add(index,list);
		}
		list.Add(new RewardData(type,num));
	}
	public static List<RewardData> getData(int index){
		List<RewardData> list;
		_dic.TryGetValue(index,out list);
		return list;
	}
	
}
