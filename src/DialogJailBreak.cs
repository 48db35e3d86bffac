/*
 * On start, if the device is reported as jailbroken or rooted, opens a single dialog whose
 * callback quits the application.
 */
using UnityEngine;

public class DialogJailBreak : MonoBehaviour
{
	string jailbreaked = "Device is jailbreak or rooting.";
	string noJailBreak = "Device is not jailbreak or rooting.";
    void Start ()
    {
        if (JailbreakRootingDetector.isJailbreakRooting())
        {
           SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle(jailbreaked, EndAct);
        }
    }

    void EndAct()
    {
        Application.Quit();
    }
}
