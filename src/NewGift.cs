/*
 * Shows the queued new-player gifts and grants them on one button press. SetNewGift fills a static
 * list before the panel starts, and Start fills up to four icons from it. The get button writes
 * every gift to storage and hides the panel; a second later, ShowNextStart lifts the mask and
 * starts the level.
 */
using System.Collections.Generic;
using UnityEngine;

public class NewGift : MonoBehaviour
{
	public GameObject btn_get;
	public GameObject[] icons;
	public static List<GiftData> gifts = new List<GiftData>(); 
	void Start ()
	{
		UIEventListener.Get (btn_get).onClick = onGetClick;
		for (int i=0; i<4; i++) {
			GameObject icon = icons[i];
			// Only the first four gifts get an icon and a label, found by the names Label 1 to
			// Label 4; unused icons are hidden.
			if(i < gifts.Count && gifts[i] != null){
				icon.GetComponent<UISprite>().spriteName = ItemDataManager.getData(gifts[i].type).png;
				GameObject.Find("Label "+(i+1)).GetComponent<UILabel>().text =gifts[i].num+""; 
			}else{
				icon.SetActive(false);
			}
		}
	}

	public static void SetNewGift(int type,int num){
		gifts.Add (new GiftData (type, num));
	}

	void onGetClick (GameObject btn )
	{ 
		Invoke("ShowNextStart",1f);
		SqliteManager.Instance.UpdateIsGetNewgift (1);
		for(int i = 0; i < gifts.Count;i++){
			GiftData gift = gifts[i];
			// Types 21, 23 and 22 add to money, energy and rmb, starting from the current
			// UserModel totals; any other type is added as an item.
			if (gift.type == 21) {
				SqliteManager.Instance.UpdateUserMoney((int)UserModel.money+gift.num,16);
			}else if(gift.type == 23){
				SqliteManager.Instance.UpdateUserEnergy((int)UserModel.energy+gift.num,5);
			}else if(gift.type == 22){
				SqliteManager.Instance.UpdateUserRmb((int)UserModel.rmb+gift.num,9,string.Empty);
			}else{
				ItemManager.addItem(gift.type,gift.num,5);
			}
		}
		if(LogicController.instObj){
			LogicController.instObj.mask.SetActive(true);
		}
		this.gameObject.SetActive(false);
	}
	void ShowNextStart(){
		if(LogicController.instObj){
			LogicController.instObj.mask.SetActive(false);
		}
		EventDispatcher.Instance ().DispatchEvent (ModuleEvent.CLOSE_SHOW_HAND);
		MainController.instObj.StartClick ((int)UserModel.level);
	}

	void Update ()
	{
	
	}
}
