/*
 * Turns off all pointer dragging of a ScrollRect by overriding the three drag handlers with empty
 * bodies; handlers it does not override stay with the base class.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using ScrollRect = UnityEngine.UI.ScrollRect;

public class PreventClickDrag : ScrollRect
{
	public override void OnBeginDrag (PointerEventData eventData)
	{
	}

    public override void OnDrag(PointerEventData eventData)
	{
	}

	public override void OnEndDrag (PointerEventData eventData)
	{
	}
}
