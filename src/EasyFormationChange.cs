/*
 * Logs a lime-colored "Hit" message whenever another collider enters this object's trigger.
 */
using UnityEngine;


public class EasyFormationChange : MonoBehaviour
{
    FormationData data;

    void Start()
    {

    }

    private void Update()
    {
        
    }

    private void OnTriggerEnter(Collider other)
    {
        Debug.Log("<color=lime>Hit</color>");
    }
}
