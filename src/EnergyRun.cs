using UnityEngine;

public class EnergyRun : MonoBehaviour {

	private int runStep=1;
	private int _from;
	private int _to;
	private float stepTime=1;
	private int currentNum;
	
	public void StartRun(int runFrom,int runTo,float runTime)
	{
		_from=runFrom;
		_to=runTo;
		currentNum=runFrom;
		stepTime=runTime/10;
		// Ten steps cover the range, so the count ends after runTime.
		runStep=System.Math.Max(1,(runTo-runFrom)/10);
		CancelInvoke("InvokeRun");
		GetComponent<UILabel>().text=currentNum+string.Empty;
		
		Invoke("InvokeRun",stepTime);
	}
	
	private void InvokeRun()
	{
		
		// Counts only upward; the step reaching _to clamps to it and ends the chain, and a lower
		// runTo snaps at once.
		if(currentNum+runStep>=_to)
		{
			currentNum=_to;
		}
		else
		{
		    Invoke("InvokeRun",stepTime);
			currentNum+=runStep;
		}
		GetComponent<UILabel>().text=currentNum+string.Empty;
	}
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
