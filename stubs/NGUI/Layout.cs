// Stands in for NGUI's layout parts: UIGrid and UITable (place their active children), UIScrollView
// (moves its content, the panel's clip offset moving the other way), UIDragScrollView and
// UICenterOnChild (springs the scroll view until a child is at the centre of the view).
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>Places the active children in cells, row by row (maxPerLine to a row, 0 for one row).</summary>
public class UIGrid : MonoBehaviour
{
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public int maxPerLine;
	/// <summary>Set to place the children at the next Update.</summary>
	public bool repositionNow;

	void Start() { Reposition(); }
	void Update() { if (repositionNow) { repositionNow = false; Reposition(); } }

	public void Reposition()
	{
		int x = 0, y = 0;
		foreach (Transform t in transform) {
			if (!t.gameObject.activeSelf) continue;
			t.localPosition = new Vector3(cellWidth * x, -cellHeight * y, t.localPosition.z);
			if (++x >= maxPerLine && maxPerLine > 0) { x = 0; y++; }
		}
	}
}

/// <summary>Places the active children in a table (columns to a row, 0 for one row), each cell as big as its widget.</summary>
public class UITable : MonoBehaviour
{
	public int columns;
	public Vector2 padding = Vector2.zero;
	/// <summary>Kept as set: with no drawn bounds the content never leaves the panel.</summary>
	public bool keepWithinPanel;
	public bool repositionNow;

	void Start() { Reposition(); }
	void Update() { if (repositionNow) { repositionNow = false; Reposition(); } }

	public void Reposition()
	{
		var cells = new List<Transform>();
		foreach (Transform t in transform) if (t.gameObject.activeSelf) cells.Add(t);
		int cols = columns > 0 ? columns : Math.Max(cells.Count, 1);
		var colW = new float[cols];
		var rowH = new float[cells.Count / cols + 1];
		for (int i = 0; i < cells.Count; i++) {
			Vector2 s = Size(cells[i]);
			colW[i % cols] = Mathf.Max(colW[i % cols], s.x);
			rowH[i / cols] = Mathf.Max(rowH[i / cols], s.y);
		}
		float y = padding.y;
		for (int r = 0, i = 0; i < cells.Count; r++) {
			float x = padding.x;
			for (int c = 0; c < cols && i < cells.Count; c++, i++) {
				cells[i].localPosition = new Vector3(x, -y, cells[i].localPosition.z);
				x += colW[c] + padding.x * 2f;
			}
			y += rowH[r] + padding.y * 2f;
		}
	}

	static Vector2 Size(Transform t)
	{
		UIWidget[] w = t.GetComponentsInChildren<UIWidget>();
		return w.Length > 0 ? w[0].localSize : Vector2.zero;
	}
}

public class UIScrollView : MonoBehaviour
{
	/// <summary>How far one Scroll step moves the content.</summary>
	const float ScrollStep = 100f;

	[SerializeField] UIProgressBar mVertical;
	Vector3 startPos;
	Vector2 startClip;
	bool init;

	/// <summary>The vertical scroll bar (the one the editor wires; made under the view if none was).</summary>
	public UIProgressBar verticalScrollBar
	{
		get {
			if (mVertical == null) {
				var go = new GameObject("Vertical Scroll Bar");
				go.transform.SetParent(transform, false);
				mVertical = go.AddComponent<UIProgressBar>();
				mVertical.value = 0f;
			}
			return mVertical;
		}
		set { mVertical = value; }
	}

	/// <summary>The panel of the view, on its own object.</summary>
	public UIPanel panel
	{
		get { UIPanel[] p = GetComponents<UIPanel>(); return p.Length > 0 ? p[0] : gameObject.AddComponent<UIPanel>(); }
	}

	void Awake() { Init(); }
	void Init()
	{
		if (init) return;
		init = true;
		startPos = transform.localPosition;
		startClip = panel.clipOffset;
	}

	/// <summary>Back to the start: the content where it was first, the scroll bar at the top.</summary>
	public void ResetPosition()
	{
		Init();
		transform.localPosition = startPos;
		panel.clipOffset = startClip;
		if (mVertical != null) mVertical.value = 0f;
	}

	/// <summary>Moves the content, the clip offset the other way, so the view looks further along.</summary>
	public void MoveRelative(Vector3 relative)
	{
		Init();
		transform.localPosition += relative;
		panel.clipOffset -= new Vector2(relative.x, relative.y);
	}

	/// <summary>The wheel: moves the content up by delta steps, showing what lies below.</summary>
	public void Scroll(float delta) { MoveRelative(new Vector3(0f, delta * ScrollStep, 0f)); }

	/// <summary>With no drawn bounds the content is never out of the view: nothing to pull back.</summary>
	public void UpdatePosition() { Init(); }

	/// <summary>The scroll bars follow the content; with no drawn bounds they keep their value.</summary>
	public void UpdateScrollbars(bool recalculateBounds) { Init(); }
}

/// <summary>Drags its scroll view (the one above it unless set).</summary>
public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;

	void Start()
	{
		if (scrollView != null) return;
		UIScrollView[] up = GetComponentsInParent<UIScrollView>(true);
		if (up.Length > 0) scrollView = up[0];
	}
}

/// <summary>Springs the scroll view above it until the chosen child is at the centre of the view, then calls onFinished.</summary>
public class UICenterOnChild : MonoBehaviour
{
	public float springStrength = 8f;
	public Action onFinished;
	UIScrollView view;
	Vector3 goal;
	bool moving;

	public void CenterOn(Transform target)
	{
		UIScrollView[] up = GetComponentsInParent<UIScrollView>(true);
		if (up.Length == 0 || target == null) return;
		view = up[0];
		Vector3 local = view.transform.InverseTransformPoint(target.position);
		Vector2 centre = view.panel.clipOffset;
		goal = view.transform.localPosition - new Vector3(local.x - centre.x, local.y - centre.y, 0f);
		moving = true;
	}

	void Update()
	{
		if (!moving || view == null) return;
		Vector3 pos = view.transform.localPosition;
		Vector3 next = Vector3.Lerp(pos, goal, springStrength * Time.deltaTime);
		bool done = springStrength <= 0f || Vector3.Distance(next, goal) < 1f;
		view.MoveRelative((done ? goal : next) - pos);
		if (done) { moving = false; onFinished?.Invoke(); }
	}
}
