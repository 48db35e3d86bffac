// Stand-in for a CRT (retro screen) image-effect component from an asset (no drawing here): a plain component.
using UnityEngine;

public class CRT : MonoBehaviour { }
