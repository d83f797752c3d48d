/*
 * Lazily built table of payable items, parsed from a comma-separated text resource the first time
 * inst is read. The editor loads a test file; other platforms load the pay resource. Lookups take
 * an item id and return defaults for unknown ids: a null description, count 1, type 0 and price 0.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class PayTable
{
    public static string PLATFORM_WO = "wo";
    public static string PLATFORM_EGAME = "egame";
    public static string PLATFORM_CMCC = "cmcc";
    private static PayTable _inst;
	
	public string platform=string.Empty;
	public string gamename=string.Empty;
    private Dictionary<string, string> _ids = new Dictionary<string, string>();
    private Dictionary<string, int> _counts = new Dictionary<string, int>();
    private Dictionary<string, string> _des = new Dictionary<string, string>();
    private Dictionary<string, int> _types = new Dictionary<string, int>();
    private Dictionary<string, int> _prices = new Dictionary<string, int>();
    
	public static PayTable inst
	{
		get 
		{
			// Init runs once. If the resource is missing, the tables stay empty and every lookup
			// returns its default.
			if(_inst==null)
			{
			    _inst=new PayTable();
			    _inst.Init();
			}
			return _inst;
		}
	}
	
	private void Init()
	{
	    TextAsset text_asset;
        if(Application.platform==RuntimePlatform.WindowsEditor)
        {
             text_asset = Resources.Load("config/data/paytest") as TextAsset;
        }
        else
        {
            text_asset = Resources.Load("pay") as TextAsset;
        }
        
        if(text_asset==null)
        {
            return;
        }
        string text = text_asset.text;
        
        StringReader reader = new StringReader(text);
        // The first line is read and discarded. The second gives the platform in field 1 and the
        // game name in field 2.
        string line = reader.ReadLine();
        
        line = reader.ReadLine();
        
        string[] fields=line.Split(',');
        
        platform=fields[1];
        gamename=fields[2];
        
        line = reader.ReadLine();
        
        // Rows are read until the end of the text or the first empty line. A row without exactly
        // six fields is skipped.
        while (line != null && line.Length > 0)
        {
            // Example: the row "a,b,3,d,1,6" maps title a to id b. It then gives b a count of 3,
            // description d, type 1 and price 6.
            string[] field = line.Split(',');
            if (field.Length == 6)
            {
                // A repeated title throws here. A repeated id keeps the values from its first row.
                _ids.Add(field[0], field[1]);
                if (!_counts.ContainsKey(field[1]))
                {
                    // int.Parse throws on non-numeric text, which ends the load with the tables
                    // partly filled.
                    _counts.Add(field[1], int.Parse(field[2].Trim()));
                }
				if( !_des.ContainsKey(field[1]))
                {
				    _des.Add(field[1], field[3]);
				}
                if (!_types.ContainsKey(field[1]))
                {
                    _types.Add(field[1], int.Parse(field[4].Trim()));
                }
                if (!_prices.ContainsKey(field[1]))
                {
                    _prices.Add(field[1], int.Parse(field[5].Trim()));
                }
            }
            line = reader.ReadLine();
        }
	}

    /// <summary>
    /// Maps a row's first field to its id; the other lookups all take that id.
    /// </summary>
    public string lookupID(string title)
    {

        if (!_ids.ContainsKey(title))
        {
            return null;
        }
        return _ids[title];
    }

    public int lookupCount(string id)
    {
        if (!_counts.ContainsKey(id))
        {
            return 1;
        }
        return _counts[id];
    }
	
    public string lookupDes(string id)
    {
        if (!_des.ContainsKey(id))
        {
            return null;
        }
        return _des[id];
    }
	
    public int lookupType(string id)
    {
        if (!_types.ContainsKey(id))
        {
            return 0;
        }
        return _types[id];
    }

    public int lookupPrice(string id)
    {
        if (!_prices.ContainsKey(id))
        {
            return 0;
        }
        return _prices[id];
    }
}
