/*
 * Holds a wait timer and flag that GetToken resets before activating the GameObject; Update then
 * calls GetDeviceToken every frame.
 */
using UnityEngine;

public class GetDeviceTokenObj : MonoBehaviour
{
    public NotificationsManager nm;
    bool isGetToken = false;
    float time = 0f;

    void Start()
    {

    }

    private void Update()
    {

        GetDeviceToken();

    }

    public void GetToken()
    {
        time = 0f;
        isGetToken = false;

        gameObject.SetActive(true);

    }

    void GetDeviceToken()
    {
    }


}
