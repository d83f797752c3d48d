/*
 * Panel listing the friends who can be sent energy. It builds one head prefab for each friend
 * whose requestGift is 0, and the player toggles each head's select marker. Energy then goes to
 * the selected friends or to all of them. The list is rebuilt whenever FRIEND_CHANGE fires; Start
 * subscribes and OnDestroy unsubscribes. In the battle scene, adding friends loads the main scene
 * instead of opening the friend panel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RequestEnergyController : MonoBehaviour
{

    public GameObject friendGrid;
    public GameObject haveRequest;
    public GameObject noRequest;

    /// <summary>
    /// canRequest and friendHeads are filled together in initFriend, so index i in one matches
    /// index i in the other. OnSendRequest depends on this pairing.
    /// </summary>
    private List<Friend> canRequest;
    private List<GameObject> friendHeads;
    /// <summary>
    /// Static. It is cleared in each panel's Start and set to the active scene name in OnAddFriend.
    /// </summary>
    public static string loadedLevelName;
    private static UIEventListener.VoidDelegate dl;

    // Use this for initialization
    void Start()
    {
        loadedLevelName = string.Empty;
        canRequest = new List<Friend>();
        friendHeads = new List<GameObject>();
        updateFriend();
        EventDispatcher.Instance().addEventListener(ModuleEvent.FRIEND_CHANGE, friendChange);
    }

    void OnDestroy()
    {
        EventDispatcher.Instance().removeEventListener(ModuleEvent.FRIEND_CHANGE, friendChange);
    }

    private void friendChange(EventBase eb)
    {
        updateFriend();
    }

    private void updateFriend()
    {
        initFriend();
    }

    private void initFriend()
    {
        List<Friend> friends = FriendManager.GetFriends();
        int numChildren = friendGrid.transform.childCount;
        for (int i = 0; i < numChildren; i++)
        {
            // DestroyImmediate removes the child at once, so child 0 is always the next one left.
            // With a deferred Destroy, GetChild(0) would return the same child on every pass.
            DestroyImmediate(friendGrid.transform.GetChild(0).gameObject);
        }
        canRequest.Clear();
        friendHeads.Clear();
        for (int i = 0; i < friends.Count; i++)
        {
            // A friend with a nonzero requestGift gets no head, so that friend can't be selected.
            if (friends[i].requestGift != 0)
            {
                continue;
            }
            GameObject friendHead = ResourceManager.inst.InstantiatePrefab("gui/friendHead", friendGrid.transform, null);
            friendHead.transform.Find("txt_name").GetComponent<UILabel>().text = friends[i].roleName;
            friendHead.transform.Find("headIcon").GetComponent<UISprite>().spriteName = friends[i].roleResource;
            friendHeads.Add(friendHead);
            canRequest.Add(friends[i]);
            // A click toggles the head's select child, whose active state OnSendRequest reads.
            UIEventListener.Get(friendHead).onClick = delegate(GameObject button)
            {
                button.transform.Find("select").gameObject.SetActive(!button.transform.Find("select").gameObject.activeSelf); 
            };
        }
        // Reposition lays out the new heads in the grid. Whether any head was made decides whether
        // haveRequest or noRequest is shown.
        friendGrid.GetComponent<UIGrid>().Reposition();
        if (friendHeads.Count > 0)
        {
            haveRequest.SetActive(true);
            noRequest.SetActive(false);
        }
        else
        {
            haveRequest.SetActive(false);
            noRequest.SetActive(true);
        }
    }

    public void OnSendRequest()
    {
        MusicManager.instObj.PlaySound("sound/button", true);
        int friendCount = 0;
        for (int i = 0; i < friendHeads.Count; i++)
        {
            // Energy goes only to heads that are selected and whose friend still has requestGift
            // 0.
            if (friendHeads[i].transform.Find("select").gameObject.activeSelf && canRequest[i].requestGift == 0)
            {
                FriendManager.FriendSendEnergy(canRequest[i].roleID);
                friendCount++;
            }
        }
        // If nothing was sent, notice 27 shows and the panel stays open. Otherwise notice 19 shows
        // and the panel closes.
        if (friendCount == 0)
        {
            PopManager.showNotice(27);
        }
        else
        {
            PopManager.showNotice(19);
            OnCloseClick();
        }
    }

    public void OnSendAllRequest()
    {
        MusicManager.instObj.PlaySound("sound/button", true);
        // Sends to every listed friend, ignoring selection. It shows notice 19 and closes even
        // when the list is empty.
        for (int i = 0; i < canRequest.Count; i++)
        {
            if (canRequest[i].requestGift == 0)
            {
                FriendManager.FriendSendEnergy(canRequest[i].roleID);
            }
        }
        PopManager.showNotice(19);
        OnCloseClick();
    }

    public void OnAddFriend()
    {
        MusicManager.instObj.PlaySound("sound/button", true);
        loadedLevelName = Application.loadedLevelName;
        // In battle, only the main scene is loaded; this method skips the panel's close step.
        if (loadedLevelName == "battle")
        {
            ResourceManager.inst.LoadLevel("main");
        }
        else
        {
            OpenPanelEvent openPanelEvent = new OpenPanelEvent();
            // Asks the panel system to open Friend with param 1, then closes this panel.
            openPanelEvent.eventName = ModuleEvent.OPEN_PANEL;
            openPanelEvent.path = "Friend";
            openPanelEvent.param = 1;
            EventDispatcher.Instance().DispatchEvent<OpenPanelEvent>(openPanelEvent);
            OnCloseClick();
        }
    }


    public void OnCloseClick()
    {
        // Leaving a battle whose GameController is no longer active returns to main. The null
        // check covers a scene with no GameController.
        if (Application.loadedLevelName == "battle" && GameController.instObj != null && !GameController.instObj.isActive)
        {
            ResourceManager.inst.LoadLevel("main");
        }
        UnityEngine.Object.DestroyObject(gameObject);
    }

    // Update is called once per frame
    void Update()
    {

    }
}
