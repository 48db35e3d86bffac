/*
 * Shows one connecting window, loaded from Resources, under this singleton's transform. Each Draw
 * destroys any window already shown before making a new one. Destroy removes the current window.
 * Awake strips this component from any copy that is not the registered Instance.
 */
using UnityEngine;

public class ConnectingManager : SingletonMonoBehaviour<ConnectingManager>
{
	private const string Path = "Dialog/Connecting";

	private GameObject window;

	private void Awake()
	{
		if (this != ConnectingManager.Instance)
		{
			// Destroy(this) removes only this component; the GameObject it sits on stays.
			Destroy(this);
			return;
		}
	}

	public void Draw()
	{
		if(window != null)
		{
			Destroy(window);
		}

		window = Instantiate(Resources.Load(Path), Vector3.zero, Quaternion.identity) as GameObject;
		window.transform.localScale = Vector3.one;
		window.transform.SetParent(this.transform);

		// Frees loaded assets that nothing references any more, such as the prefab once its
		// instance exists.
		Resources.UnloadUnusedAssets();
	}

	public void Draw(Color _color)
	{
		if(window != null)
		{
			Destroy(window);
		}
		
		window = Instantiate(Resources.Load(Path), Vector3.zero, Quaternion.identity) as GameObject;
		window.transform.localScale = Vector3.one;
		window.transform.SetParent(this.transform);

		// FindChild looks up imgMaskBg by name below the window root, so the prefab must keep that
		// child name.
		Transform bg = window.transform.FindChild("imgMaskBg");
		bg.GetComponent<UISprite>().color = _color;

		Resources.UnloadUnusedAssets();
	}

	public void Destroy()
	{
		if(window != null)
		{
			Destroy(window);
		}
	}

}
