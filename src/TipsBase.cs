/*
 * Base for tip panels; setTipData does nothing unless a subclass overrides it.
 */
using System;
using UnityEngine;

public class TipsBase : MonoBehaviour
{
    public virtual void setTipData(System.Object data)
    {

    }
}
