/*
 * Animates a UILabel counting from one integer to another, up or down, in about a hundred timed
 * steps. StartRun sets the range, step size and tick time and schedules InvokeRun. InvokeRun
 * reschedules itself until it lands exactly on the target.
 */
using UnityEngine;
using System;

public class LabelRun : MonoBehaviour {
	private int runStep=1;
	private int _from;
	private int _to;
	private float stepTime=1;
	private int currentNum;


    public void StartRun(int runFrom, int runTo, float runTime)
    {
        _from=runFrom;
        _to=runTo;
        currentNum=runFrom;
        stepTime=runTime / 100;
        GetComponent<UILabel>().text=currentNum+string.Empty;
        runStep = 1;
        if (Math.Abs(runTo - runFrom) > 100)
        {
            // Larger ranges take bigger steps so the count still ends in roughly a hundred ticks:
            // 0 to 1000 over 2 seconds steps by 10 every 0.02 seconds.
            runStep = Math.Abs(runTo - runFrom) / 100;
        }
		// A new run replaces one still counting.
		CancelInvoke("InvokeRun");
		Invoke("InvokeRun",stepTime);
	}
	private void InvokeRun()
	{
        if (_to >= _from)
        {
            if (currentNum + runStep >= _to)
            {
                currentNum = _to;
            }
            else
            {
                // Rescheduling only while the target is not yet reached makes the chain stop on
                // the final value.
                Invoke("InvokeRun", stepTime);
                currentNum += runStep;
            }
            GetComponent<UILabel>().text = currentNum + string.Empty;
        }
        else
        {
            if (currentNum - runStep <= _to)
            {
                currentNum = _to;
            }
            else
            {
                Invoke("InvokeRun", stepTime);
                currentNum -= runStep;
            }
            GetComponent<UILabel>().text = currentNum + string.Empty;
        }
	}
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
