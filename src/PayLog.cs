/*
 * PayLog holds one purchase record. PayLogManager keeps a static map of records keyed by database
 * id.
 */
using UnityEngine;
using System.Collections.Generic;

public class PayLog
{
	//数据库中ID
	public ulong id;
	public string payID;
	public int count;
	public int time;
	
    public int state;
}


public class PayLogManager
{

    
	static Dictionary<ulong,PayLog> payLogs =new Dictionary<ulong,PayLog>();
	
	/// <summary>
	/// The list overload replaces the whole map and throws on a repeated id. The record overload
	/// inserts or overwrites, and the id overload removes.
	/// </summary>
	public static void Init(List<PayLog> list)
	{
		payLogs.Clear();
		foreach(PayLog payLog in list)
		{
           payLogs.Add(payLog.id,payLog);
		}
	}
	
	public static void Init(PayLog payLog)
	{
		if(payLogs.ContainsKey(payLog.id))
		{
			payLogs[payLog.id]=payLog;
		}
		else
		{
			payLogs.Add(payLog.id,payLog);
		}
	}
	
	public static void Init(ulong id)
	{
		if(payLogs.ContainsKey(id))
		{
		    payLogs.Remove(id);
		}
	}
	
    
}
