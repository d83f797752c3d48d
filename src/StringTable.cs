/*
 * Loads a table that maps ids to format strings from a text asset, once, on the first access to
 * inst. Entries are then formatted on request with string.Format.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;

public class StringTable
{
	static StringTable _inst;

	Dictionary<int, string> _formats=new Dictionary<int, string>();

	public StringTable()
	{
	}

	public static StringTable inst
	{
		get 
		{
			if(_inst == null)
			{
				_inst = new StringTable();
				_inst.Init();
			}

			return _inst;
		}
	}

    void Init()
    {
		TextAsset ta = ResourceManager.inst.LoadConfig("config/data/strings.txt");
        if (ta == null)
            return;

        StringReader sr = new StringReader(ta.text);

		string line = sr.ReadLine();
        while (line!=null)
		{
            // Splits on the first '=' only and trims just the key, so "12=Hello {0}" maps 12 to
            // "Hello {0}". Lines without '=' are skipped, a later duplicate id overwrites the
            // earlier one, and a non-numeric key makes int.Parse throw.
            string[] parts = line.Split(new char[] { '=' }, 2);
			if(parts.Length == 2)
			{
                _formats[int.Parse(parts[0].Trim())] = parts[1];
			}

			line = sr.ReadLine();
		}
    }


	/// <summary>
	/// Returns null for an unknown id. Otherwise, with the entry above, getString(12, "world")
	/// returns "Hello world".
	/// </summary>
	public string getString(int id, params object[] args)
	{
		string template = null;
		string ret = null;

		if(	ParserMsg(id,ref template) )
		{
			ret = string.Format(template, args);
		}

		return ret;
	}

	bool ParserMsg(int id, ref string ret)
	{
		string template = lookup(id);

		if(template == null)
		{
			return false;
		}

		ret = template;

		return true;
	}

	public string lookup(int id)
	{
		if(_formats.ContainsKey(id))
		{
			return _formats[id];
		}

		return null;
	}

}
