/*
 * Drives the login screen. DoLogin builds a verification request from the device identifier and
 * sends it, or opens the socket first, while status tracks progress. Once GameStart.gamestart is
 * true, Update replays any deferred login request. When status reaches 1, Update either uploads
 * local data (when connected) or calls onStart directly; a disconnect while waiting also drops
 * status to 1. onStart loads the first stage or the main scene, and CompleteUploadData also leads
 * there. Socket callbacks are added in Start and removed in OnDestroy.
 */
using UnityEngine;
using proto;
using System.IO;
using ProtoBuf;
using CMD_REQ_100;
using CMD_RES_100;
using CMD_SYS_99;

public class Login : MonoBehaviour {
    public static Login instObj;
	/// <summary>
	/// 0 is the initial value, which Update ignores until a login attempt sets 1 or 2.
	/// </summary>
	private int status;	//1:login, 2:logining
	/// <summary>
	/// Set once status 1 has been handled; after that, Update only watches for a disconnect.
	/// </summary>
	private bool _loadMain = false;
    public GameObject bgback;
    public GameObject frontBack;
    public GameObject startButton;
    /// <summary>
    /// Set when a login is requested before GameStart.gamestart; Update then calls StartLogin once
    /// the game has started.
    /// </summary>
    private bool waitLogin = false;
    private bool _started = false;
    private GameObject mLoginLoad;
	/// <summary>
	/// Static, so it is built once and reused for every later login request, even across Login
	/// instances.
	/// </summary>
	public static CMD_REQ_100.CMD_REQ_100 logincmd = null;
    // Use this for initialization
    void Start () {
        instObj= this;
		ClientSocket.inst.AddCallback (Assets.Scripts.cmd.CommandID.VERIFICATION, new ClientSocket.MessageEventHander (VerificationReciever));
		ClientSocket.inst.AddCallback (Assets.Scripts.cmd.CommandID.TEST, new ClientSocket.MessageEventHander (RegistReciever));
	}

	void OnDestroy(){
		ResourceManager.inst.UnloadLogin();
		ClientSocket.inst.DelCallback (Assets.Scripts.cmd.CommandID.VERIFICATION, new ClientSocket.MessageEventHander (VerificationReciever));
		ClientSocket.inst.DelCallback (Assets.Scripts.cmd.CommandID.TEST, new ClientSocket.MessageEventHander (RegistReciever));
	}

	public void AddPrograss(int step){

	}
	// Update is called once per frame
	void Update () {
        if (GameStart.gamestart)
        {
            if (waitLogin)
            {
                StartLogin();
                waitLogin = false;
            }
            else
            {
                UIEventListener.defaultFrameRate = 20;
            }
		    if (!_loadMain) {
			    if (status == 1)
                {
                    _loadMain = true;
					// When connected, the flow hands over to the SqliteManager upload; otherwise
					// the game loads right away without the server.
					if(ClientSocket.inst.Connected){
						SqliteManager.Instance.UploadServer(true);
					}else{
                        onStart();
					}
			} else if (status == 2) {
					// If the socket drops while waiting for verification, status becomes 1, so the
					// next frame proceeds offline.
					if(ClientSocket.inst.Disconnectd){
						status = 1;
					}
			}
		} else {
				// A drop after _loadMain is set also falls through to onStart; the _started guard
				// keeps the load to once.
				if(ClientSocket.inst.Disconnectd){
                    onStart();
				}
			}
        }
	}
	private void onStart(){
        // Runs once: a drop after the upload, or in the frame it ends, must not load again.
        if (_started) return;
        _started = true;
        UIEventListener.targetFrameRate = -1;
        GameStart.lual.GetFunction("getMapGoal").Call(1);
        Battle battle = BattleManager.GetBattleByLevel(MainController.getMapIDByLevel(1));
        // A missing stage-1 battle, or one with zero stars, sends the player straight into stage
        // 1; otherwise the main scene loads.
        if (battle == null || battle.star == 0)
        {
            MainController.SceneID = 1;
            GameStart.loadScene.Call(1);
        }
        else
        {
            ResourceManager.inst.LoadLevel("main");
        }
	}
	public void StartUploadData(){

	}
	public void CompleteUploadData(){
        onStart();
	}
    public void ForceLogin()
    {
        status = 1;
    }
    public void DoLogin()
    {
        // The loading overlay is created only once, so repeated DoLogin calls reuse it.
        if (mLoginLoad == null)
        {
            mLoginLoad = (GameObject)Instantiate(ResourceManager.inst.LoadLogin("login/loginloding"));
            mLoginLoad.transform.parent = transform.parent;
            mLoginLoad.transform.localPosition = Vector3.zero;
            mLoginLoad.transform.localScale = Vector3.one;
        }
        if (!GameStart.gamestart)
        {
            if(!waitLogin)
                waitLogin = true;
        }
        else
        {
            if (logincmd == null) {
                logincmd = new CMD_REQ_100.CMD_REQ_100();
                string mac = SystemInfo.deviceUniqueIdentifier;
                logincmd.sign = "1";
                logincmd.serverId = 1;
                logincmd.partnerId = 1;
                logincmd.operateKey = "1";
                logincmd.macAdd = mac;
                logincmd.bindAccount = mac;
                Console.print("mac:" + mac);
            }
            Console.print("login...");
            MusicManager.instObj.PlaySound("sound/button");
            // When already disconnected, status 1 lets Update continue offline. When not yet
            // connected, only Connect is called, so the request is not sent in this call.
            if (ClientSocket.inst.Disconnectd)
            {
                status = 1;
            }
            else
            {
                status = 2;
                if (ClientSocket.inst.Connected)
                {
                    ClientSocket.inst.SendImmediate(Assets.Scripts.cmd.CommandID.VERIFICATION, logincmd);
                }
                else
                    ClientSocket.inst.Connect();
            }
        }
    }
    public void StartLogin()
    {
        startButton.SetActive(false);
        DoLogin();
    }
	private void VerificationReciever(object sender, MessageEventArgs e){
		Console.print ("login reciever");
		// The using block disposes the stream after deserialization.
		using (MemoryStream m = e.data) {
			CMD_RES_100.CMD_RES_100 proto = Serializer.Deserialize<CMD_RES_100.CMD_RES_100>(m);
			Console.print ("roleId:" + proto.roleId);
			// A roleId of zero or less leaves the stored user id unchanged; status becomes 1
			// either way.
			if (proto.roleId > 0){
	            SqliteManager.Instance.UpdateUserID(proto.roleId);
	        }
			status = 1;
		}
	}

	/// <summary>
	/// Sends a regist operation on the TEST command; RegistReciever only logs the reply.
	/// </summary>
	public void Regist(){
		CMD_SYS_99.CMD_SYS_99 proto = new CMD_SYS_99.CMD_SYS_99();
		proto.operate = RequestType.regist;
		ClientSocket.inst.Send (Assets.Scripts.cmd.CommandID.TEST, proto);
	}

	private void RegistReciever(object sender, MessageEventArgs e){
		Console.print ("regist reciever");
		using (MemoryStream m = e.data) {
			CMD_SYS_99.CMD_SYS_99 proto = Serializer.Deserialize<CMD_SYS_99.CMD_SYS_99>(m);
			Console.print ("operate:" + proto.operate);
		}
	}
}
