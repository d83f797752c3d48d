using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Coroutine that runs an action after a delay (pass to StartCoroutine).
/// </summary>
public class DelayToInvoke
{
	public static IEnumerator DelayToInvokeDo(Action action, float delaySeconds)
	{
		yield return new WaitForSeconds(delaySeconds);
		action();
	}
}
