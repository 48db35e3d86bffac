/*
 * Sets up the SmartBeat library when the component wakes, picking the app key by build type,
 * enabling screenshots and logging, and forwarding pause changes.
 */
using UnityEngine;

namespace SmartBeat {
public class SmartBeatBehaviour : MonoBehaviour {
    private string APP_KEY = "YOUR_SMARTBEAT_APP_KEY";

    void Awake () {
        if (Debug.isDebugBuild) { // デバッグビルド
			APP_KEY = "YOUR_SMARTBEAT_DEBUG_APP_KEY";
        } else {
			APP_KEY = "YOUR_SMARTBEAT_RELEASE_APP_KEY";
        }

        SmartBeat.init(APP_KEY, enabled());
        init();
    }

    private void init() {
        SmartBeat.enableScreenshot();
        SmartBeat.enableLog();
        SmartBeat.enableDebugLog("LogTag");
        SmartBeat.enableLogRedirect("Unity");
    }

    /// <summary>
    /// Returns true in every case, so init always receives enabled.
    /// </summary>
    private bool enabled() {
        bool enabled = true;
        return enabled;
    }

    void OnApplicationPause(bool pauseStatus) {
        SmartBeat.onPause(pauseStatus);
    }
}

}
