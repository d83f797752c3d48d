/*
 * Animates resource icons flying from a start point to a fixed target, one copy per unit of count.
 * getResource(type, count) takes a slot in a shared static list, waits for the end of the frame,
 * picks the target by type and by whether the Shop GUI is instantiated, and moves the container
 * into its slot. getResource(type, count, vec) starts at the given point at once. cloneResource
 * sets sprites and makes the copies. startEffect staggers each copy's animation and move,
 * destroying the copies and finally the container.
 */
using LitJson;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GetResourceEffect : MonoBehaviour
{

    /// <summary>
    /// Count of the list at the latest registration, shared with GetItemEffect.
    /// </summary>
    public static int effectCount;

    /// <summary>
    /// Horizontal spacing between slots in the row.
    /// </summary>
    public static int space = 100;

    public static List<GameObject> resourceEffects = new List<GameObject>();

    private int _type;

    private int _count;

    private Vector3 _startVec;

    private Vector3 _endVec;

    private int effectIndex;

    public GameObject resource;

    public static GetResourceEffect instObj;

    void Awake()
    {
        instObj = this;
    }


    // Use this for initialization
    void Start()
    {

    }

    public void getResource(int type, int count)
    {
        _type = type;
        _count = count;
        effectIndex = resourceEffects.Count;
        resourceEffects.Add(gameObject);
        effectCount = resourceEffects.Count;
        StartCoroutine(delayUpdatePanel());
    }

    IEnumerator delayUpdatePanel()
    {
        yield return new WaitForEndOfFrame();

        _startVec = new Vector3(10, 100, 0);
        // The target depends on whether the shop is open; a type other than 1 or 2 leaves _endVec
        // as it was.
        if (ResourceManager.inst.IsInstantiate("gui/Shop"))
        {
            if (_type == 1)
            {
                _endVec = new Vector3(-256, -570, 0);
            }
            else if (_type == 2)
            {
                _endVec = new Vector3(55, -570, 0);
            }
        }
        else
        {
            if (_type == 1)
            {
                _endVec = new Vector3(-74, 592, 0);
            }
            else if (_type == 2)
            {
                _endVec = new Vector3(160, 597, 0);
            }
        }


        // Same centring as the item effect, shifted 10 to match the start x. Example: a count of 2
        // and index 1 give 0, then 10, then 60 after the half-space.
        Vector3 v = new Vector3(-(effectCount / 2 - effectIndex) * space, 100, 0);
        v.x += 10;
        if (effectCount % 2 == 0)
        {
            v.x = space / 2 + v.x;
        }
        TweenPosition tween = TweenPosition.Begin(resource, 0.3f, v);
        tween.method = UITweener.Method.EaseIn;

        resourceEffects.Remove(gameObject);
        cloneResource();
    }

    /// <summary>
    /// This overload skips the shared list and the wait, and it is the only one that accepts type
    /// 3.
    /// </summary>
    public void getResource(int type, int count, Vector3 vec)
    {
        _type = type;
        _count = count;

        _startVec = vec;
        if (type == 1)
        {
            _endVec = new Vector3(-74, 592, 0);
        }
        else if (type == 2)
        {
            _endVec = new Vector3(160, 597, 0);
        }
        else if (type == 3)
        {
            _endVec = new Vector3(-318, 598, 0);
        }
        cloneResource();
    }

    void cloneResource()
    {
        resource.transform.localPosition = _startVec;
        // The sprite name is built from the type, so type 1 gives getresource01.
        resource.transform.Find("energy").gameObject.GetComponent<UISprite>().spriteName = "getresource0" + _type;
        startEffect(resource, 1);
        // The original is the first copy, so a count of 4 makes 3 clones, and a count of 1 or less
        // makes none.
        for (int i = 1; i < _count; i++)
        {
            GameObject resourceClone = GameObject.Instantiate(resource) as GameObject;

            resourceClone.transform.Find("energy").gameObject.GetComponent<UISprite>().spriteName = "getresource0" + _type;
            // Clones are parented to the container so that its childCount tracks them.
            resourceClone.transform.parent = gameObject.transform;
            resourceClone.transform.localPosition = _startVec;
            resourceClone.transform.localScale = Vector3.one;
            startEffect(resourceClone, i + 1);

        }
    }

    private void startEffect(GameObject obj, int index)
    {
        // Copy n starts after n × 0.2 + 0.2 s, so the first starts at 0.4 s and the second at 0.6
        // s.
        StartCoroutine(DelayToInvoke.DelayToInvokeDo(() =>
        {
            obj.GetComponent<Animator>().Play("getresourcestap1");
            StartCoroutine(DelayToInvoke.DelayToInvokeDo(() =>
            {
                obj.GetComponent<Animator>().Play("getresourcestap2");
                TweenPosition tween = TweenPosition.Begin(obj, 0.4f, _endVec);
                tween.method = UITweener.Method.Linear;

                EventDelegate.Add(tween.onFinished, () =>
                {
                    obj.GetComponent<Animator>().Play("getresourcestap3");
                    StartCoroutine(DelayToInvoke.DelayToInvokeDo(() =>
                    {
                        DestroyImmediate(obj);
                        // The container is destroyed with its last child; obj goes at once so that
                        // childCount no longer counts it.
                        if (transform.childCount == 0)
                        {
                            DestroyObject(gameObject);
                        }
                    }, 0.2f));
                });
            }, 0.5f));
        }, index * 0.2f + 0.2f));

    }

    // Update is called once per frame
    void Update()
    {

    }
}
