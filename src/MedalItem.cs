using UnityEngine;

/// <summary>
/// One statue of the Medal panel; index (from 1) is set in the prefab.
/// </summary>
public class MedalItem : MonoBehaviour
{
	public int index;
	public int currentLevel;

	public MedalInfo info
	{
		get { return MedalConfig.getMedal(index); }
	}
}
