/*
 * Component holding one untyped value, set and read through its field.
 */
using UnityEngine;

public class AppParams : MonoBehaviour {
	public object param;
}
