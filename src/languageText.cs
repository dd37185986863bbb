using UnityEngine;

/// <summary>
/// The text id of a label; the place filters use it as the category id.
/// </summary>
public class languageText : MonoBehaviour {
	public string _id;
}
