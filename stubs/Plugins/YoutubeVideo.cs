// Stand-in for the YouTube player plug-in (YoutubeVideo): no video plays; it keeps and prints the id.
using System.Collections;
using UnityEngine;

public class YoutubeVideo : MonoBehaviour
{
	public string videoId;

	public IEnumerator LoadVideo(string id)
	{
		videoId = id;
		print("YoutubeVideo.LoadVideo: " + id);
		yield break;
	}
}
