/*
 * Turns a horizontal drag over the stamp area into a page slide; movement is summed during the
 * drag and judged once when it ends.
 */
using UnityEngine;

public class BtlUiStampDragButton : MonoBehaviour
{
	[SerializeField]
	private BtlUiStampDialog			stampDialog;

	private Vector2				dragPoint = Vector2.zero;

	private void OnDragStart()
	{
		dragPoint = Vector2.zero;
	}

	private void OnDrag(Vector2 delta)
	{
		dragPoint += delta;
	}

	private void OnDragEnd()
	{
		// A net drag of more than 50 units to the left shows the previous page, and more than 50
		// to the right the next; anything smaller is ignored.
		if(dragPoint.x < -50)
		{
			stampDialog.StampPageSlide(false);
		}
		else if(dragPoint.x > 50)
		{
			stampDialog.StampPageSlide(true);
		}
		dragPoint = Vector2.zero;
	}

	private void Start () 
	{
	}
	private void Update () 
	{
	}
}
