// Stand-in for a stock pinch-zoom camera script (no touch input here): a plain component that is
// switched on and off.
using UnityEngine;

public class PinchCamera : MonoBehaviour { }
