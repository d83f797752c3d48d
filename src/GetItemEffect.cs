/*
 * Animates a received item flying into the bag. getItem takes a slot in GetResourceEffect's shared
 * list. After the end of the frame, the item is placed in a row centred on the slot count and its
 * icon and count label are set. Animator states then run in a chain with delays before the object
 * destroys itself.
 */
using LitJson;
using UnityEngine;
using System.Collections;

public class GetItemEffect : MonoBehaviour
{

    private int _count;

    private int _itemID;

    private int effectIndex;

    public GameObject item;

    public GameObject bag;

    public static GetItemEffect instObj;

    void Awake()
    {
        instObj = this;
    }


    // Use this for initialization
    void Start()
    {

    }

    public void getItem(int itemID, int count)
    {
        _itemID = itemID;
        _count = count;
        // The index is the list position; effectCount is updated so that effects queued in one
        // frame all see the final count after waiting.
        effectIndex = GetResourceEffect.resourceEffects.Count;
        GetResourceEffect.resourceEffects.Add(gameObject);
        GetResourceEffect.effectCount = GetResourceEffect.resourceEffects.Count;
        StartCoroutine(delayUpdatePanel());
    }

    IEnumerator delayUpdatePanel()
    {
        yield return new WaitForEndOfFrame();
        // Integer division centres the row. With a count of 3, index 0 gives x -100 and index 2
        // gives +100. With a count of 2, half a space is added, so the x values are -50 and 50.
        Vector3 v = new Vector3(-(GetResourceEffect.effectCount / 2 - effectIndex) * GetResourceEffect.space, 100, 0);
        if (GetResourceEffect.effectCount % 2 == 0)
        {
            v.x = GetResourceEffect.space / 2 + v.x;
        }
        TweenPosition tween = TweenPosition.Begin(item, 0.3f, v);
        tween.method = UITweener.Method.Linear;

        // Removed after its position is worked out, so a later batch starts counting from zero.
        GetResourceEffect.resourceEffects.Remove(gameObject);

        item.transform.localPosition = new Vector3(0, 100, 0);
        item.transform.Find("icon").gameObject.GetComponent<UISprite>().spriteName = ItemDataManager.getData(_itemID).png;
        item.transform.Find("icon").Find("count").gameObject.GetComponent<UILabel>().text = _count > 0 ? "x" + _count : string.Empty;

        startEffect(item);
    }

    private void startEffect(GameObject obj)
    {
        obj.GetComponent<Animator>().Play("getitem");
        // Timeline: getitem, then after 0.7 s getitem2 and a 0.4 s move to the bag, then getitem3
        // when the move ends, and destroy 0.5 s later.
        StartCoroutine(DelayToInvoke.DelayToInvokeDo(() =>
        {
            bag.SetActive(true);
            obj.GetComponent<Animator>().Play("getitem2");
            TweenPosition tween = TweenPosition.Begin(obj, 0.4f, bag.transform.localPosition);
            EventDelegate.Add(tween.onFinished, () =>
            {

                obj.GetComponent<Animator>().Play("getitem3");
                StartCoroutine(DelayToInvoke.DelayToInvokeDo(() =>
                {
                    DestroyObject(gameObject);
                }, 0.5f));

            });
        }, 0.7f));
    }
    // Update is called once per frame
    void Update()
    {

    }
}
