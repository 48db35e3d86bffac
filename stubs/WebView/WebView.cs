// Stand-in for the WebView plugin's component (no browser here): it keeps the page and view type it is given.
using UnityEngine;

public class WebView : MonoBehaviour
{
	public enum ViewType { TopBar }

	public string Url;
	public ViewType viewtype;
}
