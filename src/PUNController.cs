/*
 * Declares an empty component that derives from Photon.MonoBehaviour and adds no members.
 */
using UnityEngine;

public class PUNController : Photon.MonoBehaviour{
}
