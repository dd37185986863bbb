using UnityEngine;

/// <summary>
/// Keeps an image's aspect ratio; catalogoItem turns it on for portrait thumbnails.
/// </summary>
public class AspectRatioSetter : MonoBehaviour {
}
