/*
 * Loads text configs at startup: a dirty-word list from XML, comma-separated name parts, and a SQL
 * script for the local SQLite database. Init must run before GetDirtyWord and GetRoleName give
 * real answers, since both return a fallback until their flag is set. Random names join a first
 * part and a second part and are redrawn until short enough.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;

/** Xml的解析和存储类
 */
public class XmlManager
{
    private static bool isWordInit = false;
    private static List<string> dirtyWords = new List<string>();
    //返回是否为脏字
    public static bool GetDirtyWord(string data)
    {
        //没有初始化返回里面包含脏字
        if (!isWordInit)
        {
            return true;
        }
        foreach (string dirtyData in dirtyWords)
        {
            // Case-sensitive substring match: with the word ab, the text xaby is dirty.
            if (data.Contains(dirtyData))
            {
                return true;
            }
        }

        return false;
    }
    //姓名
    private static bool isNameInit = false;
    private static List<string> firstName = new List<string>();
    private static List<string> secondName = new List<string>();
    private static string fname;
    private static string sname;
    private static string roleName = string.Empty;
    public static void Init()
    {
        initDirtyWord();
        initRoleName();
        initSqliteLog();
    }
    private static void initDirtyWord()
    {
        XmlDocument xmlDoc = new XmlDocument();
        // With no resolver, external references in the XML are not fetched.
        xmlDoc.XmlResolver = null;
        TextAsset asset = ResourceManager.inst.LoadConfig("config/data/dirtywords.txt");
        if (asset == null)
        {
            return;
        }
        MemoryStream xml = new MemoryStream(asset.bytes);
        xmlDoc.Load(xml);
        // The old list is cleared and the flag set only when the file has entries, so an empty
        // file on first load leaves every text reported as dirty.
        if (xmlDoc.DocumentElement.HasChildNodes)
        {
            dirtyWords.Clear();
            XmlNodeList xmlNodeList = xmlDoc.DocumentElement.ChildNodes;
            foreach (XmlNode xn in xmlNodeList)
            {
                string word = xn.Attributes["word"].Value;
                dirtyWords.Add(word);
            }
            isWordInit = true;
        }
    }
    private static void initRoleName()
    {
        TextAsset asset = ResourceManager.inst.LoadConfig("config/data/rolename.txt");
        StringReader reader = new StringReader(asset.text);
        string line = reader.ReadLine();
        // Each line is first,second; reading stops at the end of the text or at the first empty
        // line.
        while (line != null && line.Length > 0)
        {
            string[] strs = line.Split(',');
            firstName.Add(strs[0]);
            secondName.Add(strs[1]);
            line = reader.ReadLine();
        }
        isNameInit = true;
    }
    private static void initSqliteLog()
    {
        TextAsset asset = ResourceManager.inst.LoadConfig("config/data/sqlitelog.txt");
        if (asset == null || asset.text == null || asset.text == string.Empty)
        {
            return;
        }
        // The script's MD5 is stored in PlayerPrefs only after the query returns, so each changed
        // script runs once per device.
        string md5 = ResourceManager.inst.GetMD5Hash(asset.bytes, 0, asset.bytes.Length);

        if (!PlayerPrefs.HasKey("sqlitelog")
            || PlayerPrefs.GetString("sqlitelog") != md5)
        {
            SqliteManager.Instance.QuerySqliteLog(asset.text);
            PlayerPrefs.SetString("sqlitelog", md5);
        }
    }
    //返回一个随机的名字
    public static string GetRoleName()
    {
        if (!isNameInit)
        {
            return "你中奖了！";
        }
        RandomRoleName();
        return roleName;
    }
    private static void RandomRoleName()
    {
        roleName = getFirst() + "的" + getSecond();
        // Names of six or more characters are redrawn whole: a 2-character first part, the joiner
        // and a 2-character second part make 5 and pass.
        if (roleName.Length >= 6)
        {
            RandomRoleName();
        }
    }
    private static string getFirst()
    {
        randomFirst();
        return fname;
    }
    private static void randomFirst()
    {
        int index = UnityEngine.Random.Range(0, firstName.Count);
        // Null or empty entries are skipped by drawing again.
        if (firstName[index] == null || firstName[index] == string.Empty)
        {
            randomFirst();
        }
        else
        {
            fname = firstName[index];
        }
    }
    private static string getSecond()
    {
        randomSecond();
        return sname;
    }
    private static void randomSecond()
    {
        int index = UnityEngine.Random.Range(0, secondName.Count);
        // Null or empty entries are skipped by drawing again, as for first parts.
        if (secondName[index] == null || secondName[index] == string.Empty)
        {
            randomSecond();
        }
        else
        {
            sname = secondName[index];
        }
    }
}
