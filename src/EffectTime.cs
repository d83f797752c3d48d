/*
 * Two inspector-set float values for an effect: duration and timeout.
 */
using UnityEngine;

public class EffectTime : MonoBehaviour
{

    //策划用于设置特效活动时间
    public float duration;
    //特效有一个最长时间
    public float timeout;
	
}
