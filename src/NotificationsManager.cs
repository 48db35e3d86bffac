using System;
using UnityEngine;

/// <summary>
/// Push notification registration.
/// </summary>
public class NotificationsManager : SingletonMonoBehaviour<NotificationsManager> {

	private void Awake() {
		if (this != NotificationsManager.Instance) {
			Destroy(gameObject);
			return;
		}
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// Asks the device for its push token, then goes on. This platform has no push service, so no
	/// token comes back and nothing is stored (PROPERTY_DEVICE_TOKEN in PlayerPrefs keeps its value).
	/// </summary>
	public void RegistDeviceToken(Action _callback) {
		if (_callback != null) {
			_callback();
		}
	}
}
