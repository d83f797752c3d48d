/*
 * Manages game assets for a Unity client. On iOS and Android it unpacks bundle files from the app
 * package into writable storage and reads a filelist that maps bundles and resources to their
 * dependency bundles. It then loads assets from AssetBundles and tracks a reference count per
 * bundle; on other platforms it falls back to Resources.Load. Update drives a flag-based startup
 * sequence (_copied, then _init, then ready) that shows the login scene and loads the shared
 * bundles. Afterwards it polls a version URL, downloads changed bundles one at a time into a
 * download folder and installs them through UpdateFiles. LateUpdate releases bundles whose count
 * reached zero and any auto-delete bundles.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;
using System.Text;
using System.Threading;
using System.Security.Cryptography;

/// <summary>
/// CheckExtractResource starts the startup sequence, and Update then advances it frame by frame
/// through the flags below.
/// </summary>
public class ResourceManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so the last instance to wake is the one inst returns.
    /// </summary>
    public static ResourceManager _inst = null;
    /// <summary>
    /// True only on iPhone and Android players. It selects AssetBundle loading with ref counting
    /// over Resources.Load, and Unload does nothing while it is false.
    /// </summary>
    private bool _loadFromBundle;
    /// <summary>
    /// Set when local bundle files are in place: extraction finished, the local version is current,
    /// or a recovery download completed. Update reacts to it by reloading the filelist.
    /// </summary>
    private bool _copied;
    /// <summary>
    /// Set when the startup checks are complete; Update then shows login and sets ready.
    /// </summary>
    private bool _init;

    /// <summary>
    /// Set by LoadFileList when a listed bundle file is missing from DataPath. It lets version
    /// checks and downloads run before ready, and forces a server update even when the versions
    /// match.
    /// </summary>
    private bool _recover;

    /// <summary>
    /// One bundle line of the filelist: md5 is the expected hash, and btype is one of
    /// TYPE_RESERVER, TYPE_AUTOREF or TYPE_AUTODEL.
    /// </summary>
    private class BundleInfo
    {
        public string md5;
        public int btype;
    }

    /// <summary>
    /// Maps bundle names to their info, but only for bundles whose .dat file exists in DataPath.
    /// </summary>
    private Dictionary<string, BundleInfo> _bundles = new Dictionary<string, BundleInfo>();

    /// <summary>
    /// Maps a lowercase resource path to the bundles it depends on, in filelist order. The first
    /// entry is the bundle Load reads the asset from.
    /// </summary>
    private Dictionary<string, List<string>> _reslist = new Dictionary<string, List<string>>();
    /// <summary>
    /// Bundles currently loaded, keyed by name. LoadBundle inserts with Add, so a name must be
    /// absent before it is loaded again.
    /// </summary>
    private Dictionary<string, AssetBundle> _loadBundles = new Dictionary<string, AssetBundle>();
    /// <summary>
    /// Load counts for TYPE_AUTOREF bundles only. LateUpdate unloads and removes any entry that
    /// drops to zero or below.
    /// </summary>
    private Dictionary<string, int> _bundleRefCount = new Dictionary<string, int>();

    /// <summary>
    /// 初始化完成,显示登录界面
    /// </summary>
    public bool ready = false;

    /// <summary>
    /// Version string from the first filelist line. It is replaced by the server version once all
    /// downloads finish.
    /// </summary>
    public string mClientVersion;
    /// <summary>
    /// Second filelist line, parsed with TryParse, so a malformed value leaves 0.
    /// </summary>
    private int mTarget = 0;

    /// <summary>
    /// Server version, minimum version and package URL, all filled by DownloadVersion from the
    /// version file.
    /// </summary>
    private string mServerVersion = string.Empty;
    private string mMinVersion = string.Empty;
    private string mPackageUrl = string.Empty;
    /// <summary>
    /// Version-check URL with the word platform replaced by mPlatform. An empty value turns off
    /// version checks in Update.
    /// </summary>
    public string mVersionurl = string.Empty;
    public string mPlatform = string.Empty;
    public string mBundleVersion;
    /// <summary>
    /// Seconds between version checks. The countdown starts at 0, so the first check runs as soon
    /// as checks are allowed.
    /// </summary>
    private const int VERSION_CHECK_CD = 300;
    private float mVersionCheckCD = 0f;
    /// <summary>
    /// Bundles still to download, with their byte sizes. LoadUpdateBundles fills it, and each
    /// finished download removes one entry.
    /// </summary>
    private Dictionary<string, int> mUpdateBundles = new Dictionary<string, int>();

    /// <summary>
    /// 当前正在下载的文件
    /// </summary>
    private string mCurUpdateFile = string.Empty;
    /// <summary>
    /// Scene name seen on the previous frame; a change triggers unloading unused assets and a
    /// garbage collection.
    /// </summary>
    private string mLastSceneName = null;

    void Awake()
    {
        _inst = this;

        // pc暂时无资源目录，不支持assetbundle
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
        {
            _loadFromBundle = true;
        }
        else
        {
            _loadFromBundle = false;
        }
    }


    /// <summary>
    /// Bundles loaded once startup completes. LoadLogin, LoadSound, LoadConfig and LoadLuaFile pass
    /// some of them to Load as the loader, and UnloadLogin releases _loginBundle.
    /// </summary>
    private AssetBundle _loginBundle;
    private AssetBundle _shareBundle;
    private AssetBundle _luaBundle;
    private AssetBundle _prefabBundle;
    private AssetBundle _soundBundle;
    private AssetBundle _configBundle;
    
    public int target
    {
        get { return this.mTarget; }
    }
    public bool HasTask
    {
        get { return mTaskCount != 0; }
    }
    /// <summary>
    /// Fraction of extraction copies done. Example: with 10 bundles and game1.db absent, mTaskCount
    /// is 9 + 2 = 11, so 4 finished copies give 4/11 ≈ 0.36. It returns 1 when there is no task and
    /// is clamped so it never exceeds 1.
    /// </summary>
    public float loadingPect
    {
        get
        {
            if (mTaskCount == 0)
                return 1;

            float pect = (float)mTaskFinished / mTaskCount;
            if (pect > 1)
                pect = 1;

            return pect;
        }
    }

    // Use this for initialization
    void Start()
    {
        // Kept across scene loads because this object holds the loaded bundles and the update
        // state.
        DontDestroyOnLoad(gameObject);

        // The platform name replaces the word platform in the filelist and version URLs.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
            mPlatform = "iphone";
        else if (Application.platform == RuntimePlatform.Android)
            mPlatform = "android";
        else
            mPlatform = "pc";
    }

    /// <summary>
    /// Set by each DownLoad call to its current request.
    /// </summary>
    public WWW www;

    /// <summary>
    /// Number of bundle and database copies that ExtractResource starts, excluding login.dat and
    /// filelist.txt. mTaskFinished counts the finished ones for loadingPect.
    /// </summary>
    private int mTaskCount = 0;
    private int mTaskFinished = 0;
    /// <summary>
    /// Total bytes still to download; Update compares it with 3 MB when on mobile data.
    /// </summary>
    private long mUpdateSize = 0;

    /// <summary>
    /// Bundles whose md5 differs from the local filelist, or that are not in it. UpdateFiles copies
    /// these from the download folder.
    /// </summary>
    private List<string> mNewFiles = new List<string>();

    public static ResourceManager inst
    {
        get { return _inst; }
    }

    /// <summary>
    /// Writable root for bundles and filelists: the persistent data path on mobile and the relative
    /// folder RunAssets/ elsewhere. It ends in a slash so names can be appended directly.
    /// </summary>
    public static string DataPath
    {
        get
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                return Application.persistentDataPath + "/";
            }
            else if (Application.platform == RuntimePlatform.Android)
            {
                return Application.persistentDataPath + "/";
            }

            return "RunAssets/";
        }
    }

    /// <summary>
    /// Read-only package content. On Android it is a jar URL inside the APK, which is why Android
    /// copies and reads go through WWW instead of File.
    /// </summary>
    public static string AppContentPath
    {
        get
        {
            string path = string.Empty;
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    path = "jar:file://" + Application.dataPath + "!/assets/";
                    break;
                case RuntimePlatform.IPhonePlayer:
                    path = Application.dataPath + "/Raw/";
                    break;
                default:
                    path = Application.dataPath + "/StreamingAssets/";
                    break;
            }
            return path;
        }
    }


    /// <summary>
    /// Platform subfolder of the package content; every platform other than iPhone uses the android
    /// folder.
    /// </summary>
    public static string AppBundlePath
    {
        get
        {
            string path = string.Empty;
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    path = AppContentPath + "android/";
                    break;
                case RuntimePlatform.IPhonePlayer:
                    path = AppContentPath + "iphone/";
                    break;
                default:
                    path = AppContentPath + "android/";
                    break;
            }
            return path;
        }
    }

    /// <summary>
    /// Parses DataPath/filelist.txt in this order: version, target, version URL, bundle count,
    /// resource count, then name;btype;md5 bundle lines and name;dependency-index resource lines. A
    /// bundle whose .dat is missing is left out of _bundles and sets _recover. An empty file
    /// returns with the maps unchanged.
    /// </summary>
    void LoadFileList()
    {
        // 从程序包中获取资源列表
        string filelistPath = DataPath + "filelist.txt";
        string[] lines = File.ReadAllLines(filelistPath);
        if (lines == null || lines.Length == 0)
            return;

        int curline = 0;
        _recover = false;
        _bundles.Clear();
        _reslist.Clear();

        mClientVersion = lines[curline++];
        int.TryParse(lines[curline++], out mTarget);
        mVersionurl = lines[curline++].Replace("platform", mPlatform);
        int bundleCount = int.Parse(lines[curline++]);
        int rescount = int.Parse(lines[curline++]);

        // files keeps every bundle name at its index, including missing ones, so the dependency
        // indices in resource lines still resolve.
        string[] files = new string[bundleCount];
        for (int i = 0; i < bundleCount; i++)
        {
            string[] strs = lines[curline++].Split(new char[] { ';' });
            files[i] = strs[0];
            BundleInfo info = new BundleInfo();
            info.btype = int.Parse(strs[1]);
            info.md5 = strs[2];
            
            if (File.Exists(DataPath + strs[0] + ".dat"))
            {
                _bundles.Add(strs[0], info);
            }
            else
            {
                _recover = true;
            }
        }

        for (int i = 0; i < rescount; i++)
        {
            string[] strs = lines[curline++].Split(new char[] { ';' });
            // Dependencies are space-separated bundle indices, and -1 means none. For example, a
            // line whose second field is "3 0" maps to files[3] and then files[0].
            string[] deps = strs[1].Split(new char[] { ' ' });
            List<string> bundles = new List<string>();
            foreach (string depstr in deps)
            {

                // A non-numeric or out-of-range index is logged and skipped, and the remaining
                // dependencies are kept.
                try
				{
					int depIdx = int.Parse(depstr);
                    if(depIdx != -1)
					    bundles.Add(files[depIdx]);
				}catch(Exception)
				{
					Console.error(string.Format("invalid filelist depend line{0}", strs[0]));
					continue;
				}
            }
            _reslist.Add(strs[0], bundles);
        }
    }

    /// <summary>
    /// Rejects bundle names that would resolve outside DataPath, checking both the final location
    /// and the download location. The separator appended to root stops a sibling folder from
    /// passing: with root /data/app/, the name ../app2/x gives /data/app2/x.dat, which does not
    /// start with /data/app/.
    /// </summary>
    private static bool IsInDataPath(string name)
    {
        string root = Path.GetFullPath(DataPath);
        if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
            root += Path.DirectorySeparatorChar;
        string target = Path.GetFullPath(DataPath + name + ".dat");
        string downloadTarget = Path.GetFullPath(DataPath + "download/" + name + ".dat");
        return target.StartsWith(root, StringComparison.Ordinal)
            && downloadTarget.StartsWith(root, StringComparison.Ordinal);
    }

    /// <summary>
    /// Returns the MD5 of the given byte range as 32 lowercase hex characters, the form compared
    /// against the md5 column of the filelist.
    /// </summary>
    public string GetMD5Hash(byte[] buffer, int offset, int count)
    {
        MD5 md5Hasher = new MD5CryptoServiceProvider();
        byte[] data = md5Hasher.ComputeHash(buffer,offset,count);
        StringBuilder sBuilder = new StringBuilder();
        // Loop through each byte of the hashed data  
        // and format each one as a hexadecimal string.
        for (int i = 0; i < data.Length; i++)
        {
            sBuilder.Append(data[i].ToString("x2"));
        }
        return sBuilder.ToString();
    }

    /// <summary>
    /// Parses a server-format filelist: version, minimum version, URL, bundle count and resource
    /// count, then name;btype;md5;size lines; resource lines are not read. A bundle whose md5
    /// differs from _bundles, or that _bundles lacks, goes into mNewFiles. It also goes into
    /// mUpdateBundles unless download/ already holds a file with that md5.
    /// </summary>
    void LoadUpdateBundles(string content)
    {
        mUpdateBundles.Clear();
        mNewFiles.Clear();
        mUpdateSize = 0;
        StringReader reader = new StringReader(content);
        string versionContent = reader.ReadLine();
        string minVersionContent = reader.ReadLine();
        string packageUrlContent = reader.ReadLine();
        // Overwrites mVersionurl with the third line, after the platform replacement.
        mVersionurl = packageUrlContent.Replace("platform", mPlatform);
        mBundleVersion = versionContent;
        
        int bundleCount = int.Parse(reader.ReadLine());
        string resCountContent = reader.ReadLine();
        for (int i = 0; i < bundleCount; i++)
        {
            string[] strs = reader.ReadLine().Split(new char[] { ';' });
            string file = strs[0];
            // An entry whose path would escape DataPath is logged and skipped entirely, so it is
            // neither downloaded nor copied.
            if (!IsInDataPath(file))
            {
                Console.error("invalid filelist bundle " + file);
                continue;
            }
            string md5 = strs[2];
            int fileSize = int.Parse(strs[3]);
            BundleInfo info;
            bool isCheck = false;
            if (_bundles.TryGetValue(file, out info))
            {
  
                // 版本不一致
                if (info.md5 != md5)
                {
                    mNewFiles.Add(file);
                    isCheck = true;
                }
            }
            else
            {
                mNewFiles.Add(file);
                isCheck = true;
            }
            // Example: the local md5 is aaa and the list says bbb, so the bundle is new. If
            // download/ already holds a file hashing to bbb, it is not fetched again, but
            // UpdateFiles still copies it.
            if (isCheck)
            {
                //load from download local 
                string bundlePath = DataPath + "download/" + file + ".dat";
                if (File.Exists(bundlePath))
                {
                    byte[] bytes = File.ReadAllBytes(bundlePath);
                    string hash = GetMD5Hash(bytes, 0, bytes.Length);
                    // 版本不一致
                    if (hash != md5)
                    {
                        mUpdateBundles.Add(file, fileSize);
                        mUpdateSize += fileSize;
                    }
                }
                else
                {
                    mUpdateBundles.Add(file, fileSize);
                    mUpdateSize += fileSize;
                }
                
            }

        }
    }

    /// <summary>
    /// Loads every dependency bundle of res that is not yet loaded and returns the first
    /// dependency, which Load treats as the bundle holding the asset. It returns null when res is
    /// unknown or has no dependencies. A dependency that fails to load is logged and, if it is the
    /// first one, returned as null.
    /// </summary>
    private AssetBundle LoadDependBundle(string res)
    {
        // 无明确资源，返回
        if (!_reslist.ContainsKey(res))
            return null;

        List<string> deps = _reslist[res];
        if (deps.Count == 0)
            return null;

        AssetBundle bundle= null;
        for (int i = 0, m = deps.Count; i < m; i++)
        {
            string bundleName = deps[i];
            AssetBundle depBundle;
            if (!_loadBundles.TryGetValue(bundleName, out depBundle))
            {
                depBundle = LoadBundle(bundleName);
                if (depBundle == null)
                    Console.error("failed to load bundle " + bundleName);
            }
            if(i == 0)
                bundle = depBundle;
        }

        return bundle;
    }

    /// <summary>
    /// 合成一个Prefab
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public GameObject LoadPrefab(string name)
    {
        if (name == String.Empty)
            return null;

        string path = name;
        if (!path.Contains("."))
            path += ".prefab";

        

        return Load<GameObject>(path);
    }

    /// <summary>
    /// Builds the same lowercase key that Load counts under, so a prefab loaded as "UI/Bag" is
    /// released by UnloadPrefab("UI/Bag").
    /// </summary>
    public void UnloadPrefab(string name)
    {
        string path = name;
        if (!path.Contains("."))
            path += ".prefab";

        Unload(path.ToLower());
    }

    /// <summary>
    /// Loads the prefab asset, not an instance, and returns the component on it. It returns null
    /// when the prefab is missing or lacks that component.
    /// </summary>
    public T LoadComponent<T>(string name) where T : UnityEngine.Component
    {
        GameObject go = LoadPrefab(name);
        if (go == null)
        {
            return null;
        }
        return go.GetComponent<T>();
    }

    public void UnloadComponent(string name)
    {
        UnloadPrefab(name);
    }

   
    /// <summary>
    /// Looks for an active scene object with exactly this name. Because InstantiatePrefab names
    /// instances after their prefab, this shows whether an instance exists.
    /// </summary>
    public bool IsInstantiate(string name)
    {
        GameObject go = GameObject.Find(name);
        if (null == go)
            return false;
        return true;
    }

    /// <summary>
    /// Instantiates the prefab under parent at the local origin with unit scale, and names the
    /// instance after name. Each call goes through LoadPrefab, so in bundle mode every instance
    /// adds one reference to the prefab's bundles.
    /// </summary>
    public GameObject InstantiatePrefab(string name,Transform parent,object param = null)
    {
        GameObject asset = LoadPrefab(name);
        if (asset == null)
        {
            return null;
        }
        GameObject go = GameObject.Instantiate(asset) as GameObject;
        go.transform.parent = parent;
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = Vector3.one;
        go.name = name;

        // param reaches the instance only when the prefab has an AppParams component; otherwise it
        // is dropped.
        AppParams parms = go.GetComponent<AppParams>();
        if (parms)
        {
            parms.param = param;
        }

        // In bundle mode the instance carries a ResourceItem holding the lowercase key with its
        // extension, which is the same key UnloadPrefab builds.
        if (_loadFromBundle)
        {
            // 预制件的Res固定为其名字
            ResourceItem item = go.GetComponent<ResourceItem>();
            if (item == null)
            {
                item = go.AddComponent<ResourceItem>();
            }
            string resname = name;
            if (!resname.Contains("."))
                resname += ".prefab";

            resname = resname.ToLower();
                
            item.resource = resname;
        }

        return go;
    }

  
    /// <summary>
    /// Reads from _loginBundle directly, so no ref counts are added. If _loginBundle is null, Load
    /// falls back to the dependency lookup, which does count.
    /// </summary>
    public GameObject LoadLogin(string name)
    {
        if (name == String.Empty)
            return null;

        if (!name.Contains("."))
            name += ".prefab";

        GameObject retAsset = Load<GameObject>(name, _loginBundle);
        if (retAsset == null)
        {
            return null;
        }

        return retAsset;
    }

    /// <summary>
    /// Releases the login bundle along with every object loaded from it, decrementing its count
    /// first.
    /// </summary>
    public void UnloadLogin()
    {
        if (_loginBundle != null)
        {
            UnloadBundle(_loginBundle, true,true);
            _loginBundle = null;
        }
    }

    public Texture LoadTexture(string name)
    {
        if (name == string.Empty)
            return null;

        if (!name.Contains("."))
            name += ".png";

        return Load<Texture>(name);
    }

    public AudioClip LoadSound(string name)
    {
         if (name == string.Empty)
            return null;

        if (!name.Contains("."))
            name += ".mp3";

        return Load<AudioClip>(name, _soundBundle);
    }

    public TextAsset LoadConfig(string name)
    {
        if (name == string.Empty)
            return null;

        return Load<TextAsset>(name,_configBundle);
    }

    /// <summary>
    /// Lua sources are stored as .txt TextAssets in _luaBundle. A failed load is printed, not
    /// thrown, and returns null.
    /// </summary>
    public TextAsset LoadLuaFile(string name)
    {
        
        TextAsset ta = this.Load<TextAsset>(name + ".txt", _luaBundle);
        if (ta == null)
            Console.print(string.Format("failed to load luafile {0}",name));
        
        return ta;
    }

    /// <summary>
    /// In bundle mode the name is lowercased and read as assets/resources/&lt;name&gt;; otherwise
    /// the extension is stripped for Resources.Load. Any exception, such as a missing bundle file,
    /// is logged and returns null.
    /// </summary>
    public T Load<T>(string name, AssetBundle loader = null) where T : UnityEngine.Object
    {
        try
        {
            if (_loadFromBundle)
            {
                // Resources路经经过处理,统一转为小写，路径用/隔开
                string resname = name.ToLower();

                // 加载依赖的AssetBundle
                AssetBundle dependBundle = LoadDependBundle(resname);

                // 构造完整资源名（Resources目录下）
                string fullname = "assets/resources/" + resname;

                // Without a loader, the asset comes from the first dependency bundle, or else from
                // a bundle named after the resource minus its extension; for example, "config.txt"
                // looks for the bundle "config".
                if (loader == null)
                {
                    //找不到或load不到，可能先到依赖Bundle找
                    T retAsset = null;
                    if (dependBundle!=null)
                    {
                        retAsset = dependBundle.LoadAsset<T>(fullname);
                    }
                    else
                    {
                        String bundleName = null;
                        string baseName = resname.Replace(Path.GetExtension(resname), string.Empty);
                        // The loop looks for a key equal to baseName, so bundle names match
                        // exactly, not by prefix.
                        foreach (KeyValuePair<string,BundleInfo> kv in _bundles)
                        {
                            if (kv.Key == baseName)
                            {
                                bundleName = kv.Key;
                                break;
                            }
                        }
                        if (bundleName == null)
                            return null;

                        AssetBundle bundle = null;
                        if (!_loadBundles.TryGetValue(bundleName, out bundle))
                        {
                            bundle = LoadBundle(bundleName);
                        }

                        if (bundle != null)
                        {
                            retAsset = bundle.LoadAsset<T>(fullname);
                        }
                    }

                    // Ref counts rise only after a successful load, so a failed load never needs a
                    // matching Unload.
                    if (null == retAsset)
                    {
                        return null;
                    }
                    // 更新资源引用计数
                    UpdateBundleRef(resname);
                    return retAsset;
                }
                else
                    return loader.LoadAsset<T>(fullname);
            }
            else
            {
                // Resources路经经过处理,统一转为小写，路径用/隔开，不包含后辍
                string resname = name.Replace(Path.GetExtension(name), String.Empty);

                // Resources.Load takes the path without its extension, so "ui/bag.prefab" becomes
                // "ui/bag".
                T retAsset = Resources.Load<T>(resname);
                if (retAsset == null)
                    Console.print("failed to load res " + name);

                return retAsset;
            }
        }
        catch (Exception)
        {
             Console.error("res load exception " + name);
             return null; 
        }
    }


    /// <summary>
    /// Reverses UpdateBundleRef for the same key. It decrements each dependency bundle, or, for a
    /// resource absent from _reslist, the bundle named after it without its extension. Only bundles
    /// with a count entry are affected, so reserved and auto-delete bundles are untouched.
    /// </summary>
    public void Unload(string resname)
    {
        if (!_loadFromBundle)
            return;

        // 无明确资源，返回,就是一个Bundle文件
        if (!_reslist.ContainsKey(resname))
        {
            string name = resname.Replace(Path.GetExtension(resname), string.Empty);
            
            DecBundleRefCount(name);

            return;
        }

        List<string> deps = _reslist[resname];
        if (deps.Count == 0)
            return;

        foreach (string bundleName in deps)
        {
            DecBundleRefCount(bundleName);
        }
    }

    /// <summary>
    /// Only TYPE_AUTOREF bundles are counted; unknown names and other types are ignored.
    /// </summary>
    void IncBundleRefCount(string bundleName)
    {
        BundleInfo info = null;
        if (!_bundles.TryGetValue(bundleName, out info))
            return;

        if (info.btype == TYPE_AUTOREF)
        {
            if (!_bundleRefCount.ContainsKey(bundleName))
            {
                _bundleRefCount.Add(bundleName, 1);
            }
            else
            {
                _bundleRefCount[bundleName]++;
            }
        }
    }

    /// <summary>
    /// A name with no count entry is ignored. A count that would go below zero is logged and held
    /// at 0, and LateUpdate then unloads that bundle.
    /// </summary>
    void DecBundleRefCount(string bundleName)
    {
        int refcount = 0;
        if (_bundleRefCount.TryGetValue(bundleName, out refcount))
        {
            refcount--;
            if (refcount < 0)
            {
                Console.error("bundle ref count error "+bundleName);
                refcount = 0;
            }
            _bundleRefCount[bundleName] = refcount;
        }
    }

    /// <summary>
    /// Returns 0 for a bundle without an entry.
    /// </summary>
    int GetBundleRefCount(string bundleName)
    {
        int refcount = 0;
        _bundleRefCount.TryGetValue(bundleName, out refcount);
        return refcount;
    }

    /// <summary>
    /// btype values from the filelist. Reserved bundles are left alone by LateUpdate, auto-ref
    /// bundles follow their ref counts, and auto-delete bundles are unloaded by the next LateUpdate
    /// after ready.
    /// </summary>
    private const int TYPE_RESERVER = 0;
    private const int TYPE_AUTOREF = 1;
    private const int TYPE_AUTODEL = 2;

    /// <summary>
    /// Load calls this after each successful bundle-mode load. Each call adds one count per
    /// auto-ref dependency, so every Load needs a matching Unload.
    /// </summary>
    public void UpdateBundleRef(string resname)
    {
        // 无明确资源，返回,就是一个Bundle文件
        if (!_reslist.ContainsKey(resname))
        {
            string name = resname.Replace(Path.GetExtension(resname), string.Empty);
            
            IncBundleRefCount(name);

            return;
        }

        List<string> deps = _reslist[resname];
        if (deps.Count == 0)
            return;

        for (int i = 0, m = deps.Count; i < m; i++)
        {
            IncBundleRefCount(deps[i]);
        }

        return;
    }

    /// <summary>
    /// Loads the scene by name through Application.LoadLevel; the login case takes the same path,
    /// and the method always returns true.
    /// </summary>
    public bool LoadLevel(string sceneName)
    {
            switch (sceneName)
            {
                case "login":
                    Application.LoadLevel("login");
                    break;
                default:
                    Application.LoadLevel(sceneName);
                    break;
            }

        return true;
    }

    /// <summary>
    /// If MainController.instObj exists, asks it to show its status text, then finishes after one
    /// yield.
    /// </summary>
    IEnumerator ShowLoading()
    {
        if (MainController.instObj != null)
        {
            MainController.instObj.StartUploadData("正在切换场景...");
        }
        yield return true;
    }

    /// <summary>
    /// Reads the whole .dat file into memory and creates the bundle from it. A missing file throws,
    /// and a failed creation returns null without registering anything. The bundle is named and
    /// registered so that UnloadBundle and LateUpdate can find it by name.
    /// </summary>
    public AssetBundle LoadBundle(string name)
    {
        string path = DataPath + name + ".dat";

        byte[] buffer = File.ReadAllBytes(path);
        AssetBundle bundle = AssetBundle.CreateFromMemoryImmediate(buffer);
        if (bundle == null)
            return null;

        bundle.name = name;
        _loadBundles.Add(name, bundle);
        return bundle;
    }

    /// <summary>
    /// Optionally decrements the count and logs if the count is still nonzero. It then unloads the
    /// bundle regardless and removes it from _loadBundles.
    /// </summary>
    public void UnloadBundle(AssetBundle bundle, bool unloadAllLoadedObjects = false, bool decRef = false)
    {
        if (bundle == null)
            return;

        if (decRef)
        {
            DecBundleRefCount(bundle.name);
        }

        if (GetBundleRefCount(bundle.name) != 0)
        {
            Console.error("UnLoad Bundle's Ref Count != 0");
        }

        bundle.Unload(unloadAllLoadedObjects);
        _loadBundles.Remove(bundle.name);
    }

    /// <summary>
    /// Invoked after each download attempt. Clearing mCurUpdateFile lets Update start the next
    /// download.
    /// </summary>
    void ContinueDownload()
    {
        mCurUpdateFile = string.Empty;
    }

    /// <summary>
    /// 下载一个文件
    /// </summary>
    /// <param name="res"></param>
    private void DownloadFile(string res, int fileSize)
    {
        // Fetches mPackageUrl + res + .dat and writes it under download/. On success the current
        // entry leaves the pending set; on a failed request the entry stays pending and is tried
        // again after ContinueDownload.
        string url = mPackageUrl + res + ".dat";
        StartCoroutine(DownLoad(url, delegate(WWW w)
        {
            if (w.isDone && w.error == null)
            {
                string outfile = DataPath + "download/" + res + ".dat";
                string dir = Path.GetDirectoryName(outfile);
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }

                // 写文件
                File.WriteAllBytes(outfile, www.bytes);

                // The entry removed is mCurUpdateFile, which Update set to res before calling.
                mUpdateBundles.Remove(mCurUpdateFile);
                mUpdateSize -= fileSize;
                if (mUpdateSize < 0)
                    mUpdateSize = 0;
                // 更新完毕
                if (mUpdateBundles.Count == 0)
                {
                    // Once the last pending bundle arrives, the client takes on the server
                    // version. During recovery, setting _copied makes Update re-read the filelists
                    // and run UpdateFiles.
                    mClientVersion = mServerVersion;
                    //补充缺失，直接copy
                    if (_recover)
                    {
                        _copied = true;
                    }
                }
            }

            // Waits 0.1 s between files during recovery and 1 s otherwise before the next download
            // can start.
            Invoke("ContinueDownload", _recover?0.1f:1f);

        }));
    }

  

    private delegate void HandleFinishDownload(WWW www);

    /// <summary>
    /// Starts a WWW request, stores it in www, waits for it to finish and passes it to the
    /// callback, which checks the error itself.
    /// </summary>
    IEnumerator DownLoad(string url, HandleFinishDownload finishFun)
    {
        www = new WWW(url);
        yield return www;

        // check errors
        if (finishFun != null)
        {
            finishFun(www);
        }
    }

    /// <summary>
    /// In bundle mode it loads the login bundle and scene only while _loginBundle is null, so
    /// repeated calls during startup load them once. Otherwise it just loads the login scene.
    /// </summary>
    private void ShowLogin()
    {
        if (_loadFromBundle)
        {
            if (_loginBundle == null)
            {
                _loginBundle = LoadBundle("login");

                LoadLevel("login");
            }
        }
        else
            LoadLevel("login");
    }

    /// <summary>
    /// 已复制完毕的文件个数
    /// </summary>
    private int mCopyCount = 0;
    /// <summary>
    /// True from the start of bulk copying until Update sees mCopyCount reach zero and sets
    /// _copied.
    /// </summary>
    private bool mCopying = false;

    // Update is called once per frame
    void Update()
    {
        // Bulk extraction has finished once every CopyFile has decremented mCopyCount.
        if (mCopying && mCopyCount <= 0)
        {
            _copied = true;
            mCopying = false;
        }
        // Runs once per _copied transition: it reloads the local filelist and decides whether an
        // update already downloaded is ready to install.
        if (_copied && !_init)
        {
            LoadFileList();
            // 需要一定时间加载进来
            if (_recover)
            {
                // Bundles are missing, so show login now and keep _copied false so this block does
                // not repeat. The download loop below runs because _recover is set.
                _copied = false;
                this.ShowLogin();
            }

            // download/filelist.txt exists only after DownloadFileList found bundles to fetch, and
            // UpdateFiles deletes it once they are installed.
            string path = DataPath + "download/filelist.txt";
            if (File.Exists(path))
            {
                string contents = File.ReadAllText(path);

                LoadUpdateBundles(contents);
                // Zero pending means every changed bundle is already in download/. It is installed
                // if the downloaded version is newer or if bundles are missing.
                if (mUpdateBundles.Count == 0)
                {
                    if (_recover || CompareVersion(mBundleVersion, this.mClientVersion) > 0)
                    {
                        _copied = false;
                        // 完事后更新待更新的文件列表
                        StartCoroutine(UpdateFiles());
                    }
                    else
                    {
                        _init = true;
                    }
                }
                else
                {
                    // Some bundles are still absent from download/, so start normally and let the
                    // periodic version check fetch them again.
                    mUpdateBundles.Clear();
                    _init = true;
                }
            }
            else
            {
                _init = true;
            }

            // Any branch that cleared _copied leaves _init false, so startup waits for UpdateFiles
            // or the recovery download to finish.
            if (!_copied)
            {
                _init = false;
            }
        }

       
        // On the first frame after startup completes: show login and load the share, lua, prefab,
        // sound and config bundles.
        if (_init && !ready)
        {
            this.ShowLogin();

            ready = true;
           
            if (_loadFromBundle)
            {
                _shareBundle = LoadBundle("share");
                _luaBundle = LoadBundle("lua");
                _prefabBundle = LoadBundle("prefab");
                _soundBundle = LoadBundle("sound");
                _configBundle = LoadBundle("config");
            }
        }

        // Version checks and downloads run after startup, and already during startup while bundles
        // are missing.
        if (ready || _recover)
        {
            if (mVersionurl != String.Empty)
            {
                // With nothing pending, count down and query the version URL every
                // VERSION_CHECK_CD seconds.
                if (mUpdateBundles.Count == 0)
                {
                    // 一定时间检查一次
                    if (mVersionCheckCD > 0)
                    {
                        mVersionCheckCD -= RealTime.deltaTime;
                    }
                    else
                    {
                        mVersionCheckCD = VERSION_CHECK_CD;
                        // 一定时间检查一次
                        DownloadVersion();
                    }

                }
                else
                {
                    // 避免消耗客户流量,网络情况不好或流量大于3M时不下载，也可手动更新
                    bool canDownload = true;
                    // On mobile data, a pending update above 3 * 1024 * 1024 = 3,145,728 bytes
                    // waits for another network, while 2,000,000 pending bytes would still
                    // download.
                    if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork
                        && mUpdateSize > 3 * 1024 * 1024)
                    {
                        canDownload = false;
                    }

                     
                    
                    // 下载中
                    if (canDownload && mCurUpdateFile == string.Empty)
                    {
                        // Only one download runs at a time: take the first pending entry and mark
                        // it current until ContinueDownload clears it.
                        int fileSize = 0;
                        foreach (KeyValuePair<string,int> data in mUpdateBundles)
                        {
                            mCurUpdateFile = data.Key;
                            fileSize = data.Value;
                            break;
                        }
                        DownloadFile(mCurUpdateFile, fileSize);
                    }
                }
            }
        }

        if (ready)
        {
           
            // The first ready frame only records the scene name. Later frames free unused assets
            // and collect garbage when the scene name changes.
            if (mLastSceneName == null)
            {
               
                mLastSceneName = Application.loadedLevelName;
            }
            else
            {
                if (mLastSceneName != Application.loadedLevelName)
                {
                    Resources.UnloadUnusedAssets();
                    System.GC.Collect();
                    mLastSceneName = Application.loadedLevelName;
                }
            }
        }
    }

    /// <summary>
    /// Reads three key=value lines for the server version, minimum version and package URL. Parse
    /// failures are swallowed and leave success false. A client below the minimum version never
    /// downloads; otherwise the filelist is fetched when the server is newer or bundles are
    /// missing.
    /// </summary>
    void DownloadVersion()
    {
        StartCoroutine(DownLoad(mVersionurl, delegate(WWW w)
        {
            bool success = false;
            if (w.isDone && w.error == null)
            {
                StringReader reader = new StringReader(w.text);
                try
                {
                    string[] strs = reader.ReadLine().Split(new char[] { '=' });
                    this.mServerVersion = strs[1].Trim();
                    strs = reader.ReadLine().Split(new char[] { '=' });
                    this.mMinVersion = strs[1].Trim();
                    strs = reader.ReadLine().Split(new char[] { '=' });
                    this.mPackageUrl = strs[1].Trim().Replace("platform", mPlatform); ;
                    // For example, on Android with server version 1.2.0, the URL segment
                    // platform/package/ becomes android/1.2.0/.
                    this.mPackageUrl = this.mPackageUrl.Replace("package", this.mServerVersion);

                    success = true;
                }
                catch (Exception)
                {

                }
            }

            // Example: client 1.2.0 with minimum 1.1 and server 1.3 passes both checks, while
            // client 1.0 with minimum 1.1 stops here.
            if (success && CompareVersion(this.mClientVersion, this.mMinVersion) >= 0)
            {
                if (_recover || CompareVersion(this.mServerVersion, this.mClientVersion) > 0)
                {
                    DownloadFileList();
                }
            }
        }));
    }

    /// <summary>
    /// 下载文件列表
    /// </summary>
    void DownloadFileList()
    {
        // Fetches the server filelist and compares it with the local bundles through
        // LoadUpdateBundles. The list is saved to download/filelist.txt only when something must
        // be downloaded, and a malformed list clears the pending set.
        string url = this.mPackageUrl + "filelist.txt";
        StartCoroutine(DownLoad(url, delegate(WWW w)
        {
            if (w.isDone && w.error == null)
            {
                try
                {
                    this.LoadUpdateBundles(www.text);
                }
                catch (Exception)
                {
                    this.mUpdateBundles.Clear();
                }

                // 有需要更新的包
                if (this.mUpdateBundles.Count != 0)
                {
                    string dir = DataPath + "download";
                    if (!Directory.Exists(dir))
                        Directory.CreateDirectory(dir);
                    string outfile = dir + "/filelist.txt";
                    
                    File.WriteAllBytes(outfile, www.bytes);
                }
            }
        }));
    }

    /// <summary>
    /// Runs each frame once ready. It first unloads bundles whose auto-ref count is zero or less,
    /// then unloads every loaded bundle marked auto-delete. Unload(false) leaves objects already
    /// created from those bundles alive.
    /// </summary>
    void LateUpdate()
    {
        // 检查AssetBundle引用，释放没用的Bundle
        if (!ready)
        {
            return;
        }

        // Names are collected and removed after the loop because a Dictionary cannot change while
        // it is being enumerated.
        List<string> decs = new List<string>();
        // 先清除引用关系为0的bundle
        foreach (KeyValuePair<string, int> refpair in _bundleRefCount)
        {
            if (refpair.Value <= 0)
            {
                AssetBundle bundle = null;
                if (_loadBundles.TryGetValue(refpair.Key, out bundle))
                {
                    bundle.Unload(false);
                    _loadBundles.Remove(refpair.Key);
                }
                else
                {
                    Console.error("bundle not loaded "+refpair.Key);
                }

                decs.Add(refpair.Key);
            }
        }
        // remove从loadbundle中删除
        if (decs.Count > 0)
        {
            foreach (string bundlename in decs)
            {
               _bundleRefCount.Remove(bundlename);
            }
            // Frees assets that are no longer referenced now that their bundles are gone.
            Resources.UnloadUnusedAssets();
        }
        // 资源管理器中没有加载Bundle,返回
        if (_loadBundles.Count == 0)
            return;

        // 清除自动删除的Bundle
        decs.Clear();
        bool unload = false;
        foreach (KeyValuePair<string,AssetBundle> kv in _loadBundles)
        {
            // Indexes _bundles directly, so every loaded bundle must be listed in the filelist
            // with its .dat present.
            BundleInfo info = _bundles[kv.Key];
            if (info.btype == TYPE_AUTODEL)
            {
                kv.Value.Unload(false);
                decs.Add(kv.Key);
                unload = true;
            }   
        }

        if (unload)
        {
            Resources.UnloadUnusedAssets();
        }
        if (decs.Count > 0)
        {
            foreach (string bundlename in decs)
            {
                _loadBundles.Remove(bundlename);
            }
        }
    }

    /// <summary>
    /// Compares dotted versions part by part as numbers, so 1.10 is newer than 1.9.
    /// </summary>
    static int CompareVersion(string a, string b)
    {
        // Leading zeros are dropped and a longer part counts as larger, so parts compare
        // numerically without parsing. For example, "1.02" equals "1.2", and "1.0" equals "1"
        // because a missing part and "0" both become empty.
        string[] x = a.Split('.'), y = b.Split('.');
        for (int i = 0; i < x.Length || i < y.Length; i++)
        {
            string p = i < x.Length ? x[i].TrimStart('0') : string.Empty, q = i < y.Length ? y[i].TrimStart('0') : string.Empty;
            int c = p.Length != q.Length ? p.Length.CompareTo(q.Length) : string.CompareOrdinal(p, q);
            if (c != 0)
                return c;
        }
        return 0;
    }

    /// <summary>
    /// Compares the first line of the extracted filelist with the one in the app package. If the
    /// extracted version is the same or newer, it sets _copied; otherwise everything is extracted
    /// again, as it is when no package version is obtained.
    /// </summary>
    IEnumerator CheckLocalVersion()
    {
        string filelistPath = DataPath + "filelist.txt";
        string[] linescur = File.ReadAllLines(filelistPath);

        string contentVersion = null;

        if (Application.platform == RuntimePlatform.Android)
        {
            WWW www = new WWW(AppBundlePath + "filelist.txt");
            yield return www;
            if (www.isDone)
            {
                ByteReader reader = new ByteReader(www.bytes);
                contentVersion = reader.ReadLine();
            }
        }
        else
        {
            string[] linespkt = File.ReadAllLines(AppBundlePath + "filelist.txt");
            if (linespkt != null && linespkt.Length > 0)
            {
                contentVersion = linespkt[0];
            }
        }

        if (contentVersion != null)
        {
            string _curversion = linescur[0];
            if (CompareVersion(_curversion, contentVersion) >= 0)
            {
                _copied = true;
            }
            else
            {
                StartCoroutine(ExtractResource());
            }
        }
        else
        {
            StartCoroutine(ExtractResource());
        }
    }	

    /// <summary>
    /// Installs downloaded bundles. It copies login.dat first and shows login, then copies the
    /// other new bundles one per frame, replaces the filelist, reloads it and marks startup
    /// complete.
    /// </summary>
    IEnumerator UpdateFiles()
    {
        foreach (string file in mNewFiles)
        {
            // 登录界面单独拷贝到主目录
            if (file != "login")
                continue;

            string infile = DataPath + "download/" + file + ".dat";
            string outfile = DataPath + file + ".dat";

            File.Copy(infile, outfile, true);

            break;
        }

        // ShowLogin loads the bundle only while _loginBundle is null, so a login bundle already
        // loaded in this run stays in use.
        this.ShowLogin();

        yield return 0;

        foreach (string file in mNewFiles)
        {
            if (file == "login")
                continue;

            string infile = DataPath + "download/" + file + ".dat";
            string outfile = DataPath + file + ".dat";

            string dir = Path.GetDirectoryName(outfile);
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }

            File.Copy(infile, outfile, true);
            yield return 0;
        }

        // copy filelist
        string infile2 = DataPath + "download/filelist.txt";
        string outfile2 = DataPath + "filelist.txt";

        // The downloaded filelist becomes the local one and its download copy is deleted, so the
        // next Update pass does not install it again.
        File.Copy(infile2, outfile2, true);
        File.Delete(infile2);

        yield return 0;
		
		// Reloading rebuilds _bundles with the new md5 values and clears _recover if every bundle
		// file now exists.
		LoadFileList();
		
       _copied = true;
       _init = true;
    }

    /// <summary>
    /// Checks that every bundle named in the local filelist has a .dat file in DataPath, skipping
    /// the version, target, URL and resource-count lines.
    /// </summary>
    bool IsCompleteRes()
    {
        // 从程序包中获取资源列表
        string filelistPath = DataPath + "filelist.txt";
        string[] lines = File.ReadAllLines(filelistPath);

        int curline = 0;

        curline++;
        curline++;
        curline++;
        int bundleCount = int.Parse(lines[curline++]);
        curline++;

        string[] files = new string[bundleCount];
        for (int i = 0; i < bundleCount; i++)
        {
            string[] strs = lines[curline++].Split(new char[] { ';' });
            
            if (!File.Exists(DataPath + strs[0] + ".dat"))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// In bundle mode, a complete local filelist goes through the version comparison, and anything
    /// else is extracted from the package. Otherwise it loads the login scene, copies game.db to
    /// game1.db once, and marks startup done.
    /// </summary>
    public void CheckExtractResource()
    {
        if (_loadFromBundle)
        {
            string filelistPath = DataPath + "filelist.txt";
            if (File.Exists(filelistPath))
            {
                if (IsCompleteRes())
                {
                    StartCoroutine(CheckLocalVersion());
                }
                else
                {
                    StartCoroutine(ExtractResource());
                }
            }
            else
            {
                StartCoroutine(ExtractResource());
            }
        }
        else
        {
            LoadLevel("login");
            if (!Directory.Exists(DataPath))
            {
                Directory.CreateDirectory(DataPath);
            }
            if (!File.Exists(DataPath + "game1.db"))
            {
                string dbppkt = AppContentPath + "game.db";
                string outpath = DataPath + "game1.db";
                File.Copy(dbppkt, outpath, true);
            }
            _copied = true;
            _init = true;
        }
    }

    /// <summary>
    /// Copies pathFrom + src to DataPath + dst, where dst defaults to src, creating folders as
    /// needed. It retries while the target is missing: counter reaches 6 on the sixth pass and
    /// stops, giving at most five attempts with one-second sleeps between them. Each call then
    /// advances mTaskFinished and lowers mCopyCount, whether or not the copy succeeded.
    /// </summary>
    public IEnumerator CopyFile(string pathFrom, string src, string dst = null)
    {
        if (dst == null)
            dst = src;

        string infile = pathFrom + src;
        string outfile = DataPath + dst;

        string dir = Path.GetDirectoryName(outfile);
        if (!Directory.Exists(dir))
        {
            Directory.CreateDirectory(dir);
        }

        int counter = 0;
        do
        {
            if (counter++ > 0)
            {
                Thread.Sleep(1000);
            }
            if (counter > 5)
                break;

            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                File.Copy(infile, outfile, true);
            }
            else
            {
                if (Application.platform == RuntimePlatform.Android)
                {
                    WWW www = new WWW(infile);
                    yield return www;

                    if (www.isDone && www.error == null)
                    {
                        File.WriteAllBytes(outfile, www.bytes);
                    }
                }
                else
                {
                    File.Copy(infile, outfile, true);
                }
            }
        } while (!File.Exists(outfile));

        if (mTaskCount > 0)
            mTaskFinished++;

        if (mCopyCount > 0)
            mCopyCount--;
    }
	
	/// <summary>
	/// Copies login.dat and shows login first, then copies the filelist, whose header sets the
	/// version, target and URL. After a 1.5 s pause it starts one CopyFile per other bundle and, if
	/// game1.db is missing, two copies of game.db. Update sets _copied when mCopyCount falls to
	/// zero.
	/// </summary>
	IEnumerator ExtractResource()
	{
        string dataPath = DataPath;
        if (!Directory.Exists(dataPath))
        {
            Directory.CreateDirectory(dataPath);
        }

        yield return StartCoroutine(CopyFile(AppBundlePath, "login.dat"));

        ShowLogin();

        yield return StartCoroutine(CopyFile(AppBundlePath, "filelist.txt"));

        string filepath = DataPath + "filelist.txt";

        string[] lines = File.ReadAllLines(filepath);
        int curline = 0;
        mClientVersion = lines[curline++];
		int.TryParse(lines[curline++], out mTarget);
        mVersionurl = lines[curline++].Replace("platform", mPlatform);
        int bundleCount = int.Parse(lines[curline++]);
        int rescount = int.Parse(lines[curline++]);

        // Login is already copied, so it is not counted; 10 bundles give 9 tasks.
        mTaskCount = bundleCount - 1;

        string[] files = new string[bundleCount];
        for (int i = 0; i < bundleCount; i++)
        {
            string[] strs = lines[curline++].Split(new char[] { ';' });
            files[i] = strs[0];
        }

        // 等待登录界面出现
        yield return new WaitForSeconds(1.5f);

        // mCopying is set before the copies start, so Update watches mCopyCount only for this
        // batch.
        mCopyCount = 0;
        mCopying = true;

        foreach (string item in files)
        {
            if (item == "login")
                continue;

            mCopyCount++;

            string file = item + ".dat";
            StartCoroutine(CopyFile(AppBundlePath, file));
        }

        if (!File.Exists(DataPath + "game1.db"))
        {
            // Two extra copies of the database, counted in both the progress and completion
            // counters.
            mCopyCount += 2;
            mTaskCount += 2;
            StartCoroutine(CopyFile(AppContentPath, "game.db", "game1.db"));
            StartCoroutine(CopyFile(AppContentPath, "game.db", "game2.db"));
        }
    }
}
