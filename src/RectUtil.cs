/*
 * Turns a RectTransform's world corners into a screen rectangle whose y is measured down from the
 * top edge; the scroll list and the web view use it for placement and hit tests. When added as a
 * component, it also logs each frame the margins between its own RectTransform and the screen
 * edges.
 */
using UnityEngine;


public class RectUtil : MonoBehaviour {

    RectTransform RectTarget;
	
	// Use this for initialization
	void Start ()
	{
        RectTarget = GetComponent<RectTransform>();
    }
	
	public static Rect GetScreenRect(RectTransform rectTransform)
	{
		Vector3[] corners = new Vector3[4];
		rectTransform.GetWorldCorners(corners);
		
		float xMin = Mathf.Infinity, yMin = Mathf.Infinity, xMax = Mathf.NegativeInfinity, yMax = Mathf.NegativeInfinity;
		for (int i = 0; i < 4; i++)
		{
			// With a null camera, the corner's x and y are returned as they are, which fits a
			// Screen Space Overlay canvas.
			Vector3 screenCoord = RectTransformUtility.WorldToScreenPoint(null, corners[i]);
			if (screenCoord.x < xMin)
				xMin = screenCoord.x;
			if (screenCoord.x > xMax)
				xMax = screenCoord.x;
			if (screenCoord.y < yMin)
				yMin = screenCoord.y;
			if (screenCoord.y > yMax)
				yMax = screenCoord.y;
		}

		// Screen height 1000 with yMin 100 and yMax 300 gives y 700, the distance from the top of
		// the screen to the box's upper edge.
		return new Rect(
			xMin, Screen.height - yMin - (yMax-yMin), xMax - xMin, yMax - yMin);
	}

    void Update()
    {
        if (RectTarget != null)
        {
            Rect r = GetScreenRect(RectTarget);
            int _left   = (int)r.x;
            int _top    = (int)r.y;
            // Bottom and right are the gaps left after the top-left offset plus the size.
            int _bottom = Screen.height -(_top + (int)r.height);
            int _right  = Screen.width - (_left + (int)r.width);


            Debug.Log("_left"+_left+" _right"+_right+" _top "+_top+" _bottom "+_bottom );
        }
    }
}
