/*
 * Singleton that shows a loading overlay by instantiating a prefab from Resources as its child,
 * and removes it on request. Duplicate managers are discarded in Awake.
 */
using UnityEngine;

public class LoadingManager : SingletonMonoBehaviour<LoadingManager>
{
    const string Path = "Dialog/Loading";

    GameObject window;

    void Awake()
    {
        if (this != LoadingManager.Instance)
        {
            // Destroy(this) removes only this component and leaves its GameObject in place.
            Destroy(this);
            return;
        }
    }

    public void Draw()
    {
        window = Instantiate(Resources.Load(Path), Vector3.zero, Quaternion.identity) as GameObject;
        window.transform.localScale = Vector3.one;
        window.transform.SetParent(this.transform);
        Resources.UnloadUnusedAssets();
    }
    /// <summary>
    /// Replaces any current overlay, then tints its imgMaskBg child sprite; a prefab without that
    /// child throws.
    /// </summary>
    public void Draw(Color _color)
    {
        if (window != null)
        {
            Destroy(window);
        }

        window = Instantiate(Resources.Load(Path), Vector3.zero, Quaternion.identity) as GameObject;
        window.transform.localScale = Vector3.one;
        window.transform.SetParent(this.transform);

        var child = window.transform.FindChild("imgMaskBg");

        child.GetComponent<UISprite>().color = _color;
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Removes the current overlay, if there is one.
    /// </summary>
    public void Destroy()
    {
        if (window != null)
        {
           Destroy(window);
        }
    }
}
