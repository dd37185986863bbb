using UnityEngine;

/// <summary>
/// lerpH is off while the user drags the ScrollRectMod.
/// </summary>
public class AdviceManager : MonoBehaviour {
	public bool lerpH = true;
}
