/*
 * Shows a loading panel that plays an animator state chosen by scene name and displays either a
 * random tip text with the crab object or one random sprite. The mode and index are static, so
 * they carry over to later panels. gotoAndPlay1 freezes the current choice for those panels, and
 * gotoAndPlay3 releases it and removes the parent object.
 */
using System.Collections.Generic;
using UnityEngine;

public class Fullloading : MonoBehaviour {



    /// <summary>
    /// While true, Init and updatePanel draw a new mode and index; being static, the value stays
    /// for later instances until gotoAndPlay3 resets it.
    /// </summary>
    private static bool isInit = true;
    private static bool isText = false;

    private static int loadIndex = 0;

    private static List<string> LOADING_TEXT = new List<string> 
    {
        "分布消除模式要按顺序依次消除食材",
        "特效组合能产生更厉害的消除效果",
        "开局道具能助你更轻松地过关",
        "菜刀能消除一个食材或一层障碍",
        "蓝色/金色魔法瓶能让普通食材拥有特效",
        "重列道具能让所有的食材重新排列",
        "强制交换能互换2个相邻但不能交换的食材",
        "大厨考验模式是游戏一大特色"
    };

    public GameObject crab;

    public GameObject loadLabel;

    public GameObject[] loadSprite;
       

    // Use this for initialization
	void Start ()
	{
	    if (Application.loadedLevelName!="battle") {
            this.gameObject.GetComponent<Animator>().Play("enterbattleloding");
	    }
        else
	    {
            this.gameObject.GetComponent<Animator>().Play("enterbattleloding3");
	    }
        Init();
	}

    void Init()
    {
        if(isInit)
        {
            // Integer Random.Range excludes its max, so this yields 0 or 1: 1 selects text mode
            // and 0 selects sprite mode.
            isText = Random.Range(0, 2) == 1 ? true : false;
        }

        updatePanel();
    }

    void updatePanel()
    {
        // Every sprite is hidden first, so at most one shows afterwards and none in text mode.
        for (int i = 0; i < loadSprite.Length; i++)
        {
            loadSprite[i].SetActive(false);
        }

        if(isText)
        {
            crab.SetActive(true);
            loadLabel.SetActive(true);

            if (isInit)
            {
                // With eight tips this gives 0 to 7; when isInit is false, the stored index is
                // reused and the same tip appears.
                loadIndex = Random.Range(0, LOADING_TEXT.Count);       
            }

            loadLabel.GetComponent<UILabel>().text = LOADING_TEXT[loadIndex];
        }
        else
        {
            crab.SetActive(false);
            loadLabel.SetActive(false);

            if (isInit)
            {
                loadIndex = Random.Range(0, loadSprite.Length);      
            }

            loadSprite[loadIndex].SetActive(true);
        }
    }

    public void gotoAndPlay1()
    {
        // The current mode and index are kept for later panels before moving to the next animator
        // state.
        isInit = false;
        this.gameObject.GetComponent<Animator>().Play("enterbattleloding2");
    }

    public void gotoAndPlay2()
    {
    }

    public void gotoAndPlay3()
    {
        // The flag is reset before destroying so the next panel picks fresh content.
        isInit = true;
        DestroyObject(this.gameObject.transform.parent.gameObject);
    }

	// Update is called once per frame
	void Update () 
    {
	}
}
