/*
 * Help-request panel. Its only actions are opening the Friend panel through an OPEN_PANEL event
 * and closing itself with a button sound.
 */
using System;
using UnityEngine;

public class RequestHelpController : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
    }

    void OnDestroy()
    {
    }

    public void OnAddFriend()
    {
        OpenPanelEvent openPanelEvent = new OpenPanelEvent();
        openPanelEvent.eventName = ModuleEvent.OPEN_PANEL;
        openPanelEvent.path = "Friend";
        openPanelEvent.param = 1;
        EventDispatcher.Instance().DispatchEvent<OpenPanelEvent>(openPanelEvent);
        // Closing also plays the button sound, because OnCloseClick does.
        OnCloseClick();
    }

    public void OnCloseClick()
    {
        MusicManager.instObj.PlaySound("sound/button", true);
        UnityEngine.Object.DestroyObject(gameObject);
    }

    // Update is called once per frame
    void Update()
    {

    }
}
