/*
 * Tweens two UI groups horizontally. SlideIn moves both groups to the local origin. SlideOut
 * pushes the left group 600 units left and the right group 600 units right. ReLoad moves only the
 * right group out and then back in. Callbacks run from tween finish events, and SlideIn and ReLoad
 * destroy the tween components they attach once those tweens finish.
 */
using UnityEngine;

public class SlideInItems : MonoBehaviour {

    public GameObject leftGroup;
    public GameObject rightGroup;

    void Awake () {
        
    }

    void Start () {
        
    }

    void Update () {
        
    }

    /// <summary>
    /// 画面内に入る
    /// </summary>
    public void SlideIn (float _delay = 0.2f, System.Action _callback = null) {
        // Both groups take 0.3 s after the same delay; only the right group's tween runs the
        // callback.
        var tpL = TweenPosition.Begin (leftGroup, 0.3f, Vector3.zero);
        var tpR = TweenPosition.Begin (rightGroup, 0.3f, Vector3.zero);
        tpL.delay = _delay;
        tpR.delay = _delay;
        EventDelegate.Set (tpL.onFinished, delegate() {
            Destroy (tpL);
        });
        EventDelegate.Set (tpR.onFinished, delegate (){
            if (_callback != null) {
                _callback ();
            }
            Destroy (tpR);
        });
    }

    /// <summary>
    /// 画面内から出る
    /// </summary>
    public void SlideOut (System.Action _callback = null) {
        // The callback is tied to the left tween alone; the right tween starts with the same 0.2 s
        // timing.
        var tpL = TweenPosition.Begin (leftGroup, 0.2f, new Vector3 (-600f, 0f, 0f));
        TweenPosition.Begin (rightGroup, 0.2f, new Vector3 (600f, 0f, 0f));
        EventDelegate.Set (tpL.onFinished, delegate() {
            if (_callback != null) {
                _callback ();
            }
        });
    }

    public void ReLoad (System.Action _outCallback = null, System.Action _inCallback = null) {
        var tpR = TweenPosition.Begin (rightGroup, 0.2f, new Vector3 (600f, 0f, 0f));
        EventDelegate.Set (tpR.onFinished, delegate (){
            if (_outCallback != null) {
                _outCallback ();
            }
            _outCallback = null;
            var tpInR = TweenPosition.Begin(rightGroup, 0.3f, Vector3.zero);
            // Going out takes 0.2 s, then coming back waits 0.3 s and takes 0.3 s, so the whole
            // reload lasts about 0.8 s.
            tpInR.delay = 0.3f;
            EventDelegate.Set (tpInR.onFinished, delegate() {
                if (_inCallback != null) {
                    _inCallback ();
                }
                _inCallback = null;
                Destroy (tpInR);
            });
        });
    }
}
