/*
 * Persists across scenes and forwards every non-empty URL string passed to OnOpenUrl to
 * SchemeController.UrlReceive.
 */
using UnityEngine;

public class UrlReceiver : MonoBehaviour
{

    // Use this for initialization
    void Awake()
    {
        DontDestroyOnLoad(this.gameObject);
    }


    void OnOpenUrl(string callbackData)
    {
        Debug.Log("++ OnOpenUrl  callbackData : " + callbackData);

        if (!string.IsNullOrEmpty(callbackData))
        {
            SchemeController.UrlReceive(callbackData);
        }
    }
}
