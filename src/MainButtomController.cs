/*
 * Keeps the bottom status strip in step with UserModel: the energy bar and the energy, rmb and
 * money labels are filled once in Start and again on each PLAYER_CHANGE event. The three add
 * buttons play a click sound and dispatch OPEN_PANEL, which MainController.OnOpenPanel turns into
 * a BuyEnergy or Shop panel.
 */
using System;
using UnityEngine;

public class MainButtomController : MonoBehaviour
{
	public GameObject tiliBar;

	public GameObject tiliValue;

	public GameObject rmbValue;

	public GameObject moneyValue;
	
	private void Start()
	{
		this.updateUserInfo();
		EventDispatcher.Instance().addEventListener(ModuleEvent.PLAYER_CHANGE, new EventDispatcher.EventCallback(this.OnPlayerChange));
	}
	
	private void OnDestroy()
	{
		// A new delegate still matches the one added in Start, because C# delegates compare equal
		// by target and method; without removal the dispatcher would keep calling this destroyed
		// component.
		EventDispatcher.Instance().removeEventListener(ModuleEvent.PLAYER_CHANGE, new EventDispatcher.EventCallback(this.OnPlayerChange));
	}
	
	private void OnPlayerChange(EventBase eb)
	{
		this.updateUserInfo();
	}
	
	private void updateUserInfo()
	{
		double energyShare = Convert.ToDouble(Convert.ToDouble((int)UserModel.energy) / Convert.ToDouble((int)UserModel.getMaxEnergy()));
		// The bar slides left by up to 112 units as energy drops. A full share of 1.0 gives 0, and
		// 30/60 gives (0.5 - 1) * 112 = -56; the clamp holds energy above max at 0 and stops the
		// bar at -112.
		int barOffset = (int)((energyShare - 1.0) * 112.0);
		if (barOffset < -112)
		{
			barOffset = -112;
		}
		else if (barOffset > 0)
		{
			barOffset = 0;
		}
		this.tiliBar.transform.localPosition = new Vector3(barOffset, 0f, 0f);
		this.tiliValue.GetComponent<UILabel>().text = UserModel.energy + "/" + UserModel.getMaxEnergy();
		this.rmbValue.GetComponent<UILabel>().text = UserModel.rmb + string.Empty;
		this.moneyValue.GetComponent<UILabel>().text = UserModel.money + string.Empty;
	}
	
	public void addEnergy()
	{
		MusicManager.instObj.PlaySound("sound/button", true);
		OpenPanelEvent data = new OpenPanelEvent();
		data.eventName = ModuleEvent.OPEN_PANEL;
		data.path = "BuyEnergy";
		data.param = false;
		EventDispatcher.Instance().DispatchEvent<OpenPanelEvent>(data);
	}
	
	public void addRmb()
	{
		MusicManager.instObj.PlaySound("sound/button", true);
		OpenPanelEvent data = new OpenPanelEvent();
		data.eventName = ModuleEvent.OPEN_PANEL;
		data.path = "Shop";
		data.param = ShopController.SHOP_TAB_RMB;
		EventDispatcher.Instance().DispatchEvent<OpenPanelEvent>(data);
	}
	
	public void addMoney()
	{
		MusicManager.instObj.PlaySound("sound/button", true);
		OpenPanelEvent data = new OpenPanelEvent();
		data.eventName = ModuleEvent.OPEN_PANEL;
		data.path = "Shop";
		data.param = ShopController.SHOP_TAB_MONEY;
		EventDispatcher.Instance().DispatchEvent<OpenPanelEvent>(data);
	}
	
	private void Update()
	{
	}
}
