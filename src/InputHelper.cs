/*
 * Returns the current touches as a new list and holds a static slot for one TouchCreator.
 */
using UnityEngine;
using System.Collections.Generic;

public class InputHelper : MonoBehaviour
{
	public static TouchCreator lastFakeTouch = null;

	public static List<Touch> GetTouches()
	{
		List<Touch> touches = new List<Touch>();
		// The list is a fresh copy, so callers may change it without touching Input's own array.
		touches.AddRange(Input.touches);
		return touches;
	}
}
