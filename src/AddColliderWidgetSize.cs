using UnityEngine;

/// <summary>
/// ウィジェットの大きさのコライダー: gives this object a box collider the size of its widget, so
/// the whole widget takes taps. Subclasses call Init when they start.
/// </summary>
public class AddColliderWidgetSize : MonoBehaviour
{
	protected virtual void Init()
	{
		BoxCollider col = GetComponent<BoxCollider>();
		if (col == null) { col = gameObject.AddComponent<BoxCollider>(); }
		UIWidget widget = GetComponent<UIWidget>();
		if (widget != null) { col.size = new Vector3(widget.width, widget.height, 0f); }
	}
}
