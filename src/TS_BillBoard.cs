/*
 * Each frame rotates this object to point along the main camera's forward direction, with world up
 * as its up axis.
 */
using UnityEngine;

public class TS_BillBoard : MonoBehaviour {

	void Update () {
        Vector3 dir = Vector3.zero;

        if (Camera.main != null)
        {
            dir = Camera.main.transform.TransformDirection(Vector3.forward);
        }

        Quaternion quaternion = Quaternion.LookRotation(dir, Vector3.up);

        this.transform.rotation = quaternion;
    }
}
