/*
 * A ScrollRect that tells an AdviceManager when dragging starts and ends, so that the manager's
 * lerp runs only while the user is not dragging.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


 
public class ScrollRectMod : ScrollRect
{
	[SerializeField]
	private AdviceManager manager;

	protected override void Start ()
	{
		// If no manager is set in the inspector, it falls back to the AdviceManager on the same
		// object.
		base.Start();
		if(manager == null)
		{
			manager = gameObject.GetComponent<AdviceManager>();
		}
	}

	public override void OnEndDrag(PointerEventData eventData )
	{
		// The base call comes first, so normal ScrollRect dragging still works.
		base.OnEndDrag(eventData);
		manager.lerpH = true;
	}

	public override void OnBeginDrag(PointerEventData eventData)
	{
		base.OnBeginDrag(eventData);
		manager.lerpH = false;
	}
}
