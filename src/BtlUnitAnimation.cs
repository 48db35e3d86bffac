/*
 * Plays battle animations on a unit's model through its Animator. SetAnim must run first: it finds
 * the Animator and the ModelAnimationCallback on the model, or on a descendant named "c" plus the
 * unit id. It then reads event timings from the controller's clips and stores them on the unit,
 * adds end events to some clips, and enables the animator. After that, each action method
 * cross-fades to a state by name with a fixed 0.1 second transition. Death also hands its callback
 * to the callback component.
 */
using UnityEngine;
using System.Collections.Generic;

public class BtlUnitAnimation : MonoBehaviour
{

    public Animator anim;
    public ModelAnimationCallback mac;

	public System.Action attackCallback;
	public System.Action attackEnd;

	public float attack1Time = 0.0f;
	public float attack1DistantTime = 0.0f;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
    }

    public float normalizedTime;
    private float Transition = 0.1f;

    /// <summary>
    /// Each timed duration is the sum of its end-event times minus the sum of its start-event
    /// times. For example, OnMoveStart at 0.2 and OnMoveEnd at 0.7 give a moveTime of 0.5. A
    /// missing event counts as 0, so a clip with only an end event at 0.7 yields 0.7.
    /// </summary>
    public void SetAnim(BtlUnitControl _unit, GameObject _model) {
        
        anim = _model.GetComponent<Animator>();
        mac = _model.GetComponent<ModelAnimationCallback>();

        // Some models keep the Animator on an inner child rather than the root, so the search
        // falls back to the descendant named after the unit id.
        if (anim == null) {
            Transform tf =  GetChildTransform(_model, "c" + _unit.unitData.unitId);
            anim = tf.gameObject.GetComponent<Animator>();
            mac = tf.gameObject.GetComponent<ModelAnimationCallback>();
        }

        foreach (AnimationClip clip in anim.runtimeAnimatorController.animationClips) {
            if (clip.name == "Attack1") {

                float c = 0f;
                float b = 0f;

                foreach (AnimationEvent events in clip.events) {
                    if (events.functionName == "OnAttack1SE") {
                        c += events.time;
                    }
                    if (events.functionName == "OnAttack1Hit") {

                        // attack1Time takes the last OnAttack1Hit time, while b sums them all.
                        // With hits at 0.3 and 0.5, attack1Time is 0.5 but b is 0.8.
                        attack1Time = events.time;

                        b += events.time;
                    }
                }

                // This is the gap from the sound event to the hit. An SE at 0.1 and a hit at 0.4
                // store 0.3.
                _unit.distanttime = b - c;
            }

            if (clip.name == "Jump1") {

                float c = 0f;
                float b = 0f;

                foreach (AnimationEvent events in clip.events) {
                    if (events.functionName == "OnMoveStart") {
                        c += events.time;
                    }
                    if (events.functionName == "OnMoveEnd") {
                        b += events.time;
                    }
                }

                _unit.moveTime = b - c;

            }
            if (clip.name == "BackStep") {

                float c = 0f;
                float b = 0f;

                foreach (AnimationEvent events in clip.events) {
                    if (events.functionName == "OnBackStart") {
                        c += events.time;
                    }
                    if (events.functionName == "OnBackEnd") {
                        b += events.time;
                    }
                }

                _unit.backTime = b - c;

                // When BackStep has no timing events, or its end comes at or before its start, the
                // jump duration is used instead. That value comes from Jump1 only if Jump1 appears
                // earlier in the clip array; otherwise the unit's previous moveTime is used.
                if (_unit.backTime <= 0f) {
                    _unit.backTime = _unit.moveTime;
                }

            }
            // An end event is appended at the clip's full length so the model's callback fires
            // when the clip finishes. Clips belong to the shared controller, so the event is only
            // added when the clip does not already have it.
            if (clip.name == "Damage" && !HasEvent(clip, "OnDamageEnd"))
			{
				AnimationEvent ev = new AnimationEvent();
				ev.functionName = "OnDamageEnd";
				ev.time = clip.length;
				clip.AddEvent(ev);
			}
			if (clip.name == "Death" && !HasEvent(clip, "OnDeathEnd"))
			{
                Debug.Log("死亡終了コールバックを仕込む");
				AnimationEvent ev = new AnimationEvent();
				ev.functionName = "OnDeathEnd";
				ev.time = clip.length;
				clip.AddEvent(ev);
			}
			if(clip.name == "Bless" && !HasEvent(clip, "OnBlessEnd"))
			{
                Debug.Log("ブレス終了コールバックを仕込む");
				AnimationEvent ev = new AnimationEvent();
				ev.functionName = "OnBlessEnd";
				ev.time = clip.length;
				clip.AddEvent(ev);
			}
			if(clip.name == "Burst" && !HasEvent(clip, "OnBurstEnd"))
			{
                Debug.Log("バースト終了コールバックを仕込む");
				AnimationEvent ev = new AnimationEvent();
				ev.functionName = "OnBurstEnd";
				ev.time = clip.length;
				clip.AddEvent(ev);
			}
        }
        // This runs after the clip scan, so movement authored in clips drives the model's
        // transform.
        anim.applyRootMotion = true;
        anim.enabled = true;
    }

    public void SetActiveAnimator(bool _active) {
        anim.enabled = _active;
    }

    public void Idle() {
        // The transition is 0.1 seconds of real time, whatever the length of the target clip.
        anim.CrossFadeInFixedTime("Idle", Transition);
    }
    public void WeakIdle() {
        anim.CrossFadeInFixedTime("WeakIdle", Transition);
    }
    public void NearAttack() {
        // The near attack plays Jump1, the clip whose OnMoveStart/OnMoveEnd span set moveTime.
        anim.CrossFadeInFixedTime("Jump1", Transition);
    }
    public void DistantAttack() {
        anim.CrossFadeInFixedTime("Attack1", Transition);
    }
    public void SkillAttack() {
        anim.CrossFadeInFixedTime("Attack2", Transition);
    }
    public void BackStep() {
        anim.CrossFadeInFixedTime("BackStep", Transition);
    }
    public void Bless(System.Action _callback = null) {
        anim.CrossFadeInFixedTime("Bless", Transition);
    }
    public void Special(System.Action _callback = null) {
        anim.CrossFadeInFixedTime("Special", Transition);
    }
    public void Burst(System.Action _callback = null) {
        anim.CrossFadeInFixedTime("Burst", Transition);
    }
    public void Damage(System.Action _callback = null) {
        if (anim == null) {
            return;
        }
        anim.CrossFadeInFixedTime("Damage", Transition);
    }
    public void BigDamage(System.Action _callback = null) {

        Debug.Log("GAmeObject Name = " + gameObject.name);
        anim.CrossFadeInFixedTime("BigDamage", Transition);
    }
    public void Guard(System.Action _callback = null) {
        anim.CrossFadeInFixedTime("Guard", Transition);
    }
    public void Save(System.Action _callback = null) {
        anim.CrossFadeInFixedTime("Save", Transition);
    }
    public void Item(System.Action _callback = null) {
        // Item reuses the Attack1 state.
        anim.CrossFadeInFixedTime("Attack1", Transition);
    }
    public void Death(System.Action _callback = null) {
        // The callback is stored on the model's callback component before the clip starts.
        mac.deathEnd = _callback;
        anim.CrossFadeInFixedTime("Death", Transition);
    }
    public void Wake() {
        anim.CrossFadeInFixedTime("Wake", Transition);
    }
    public void Win() {
        anim.CrossFadeInFixedTime("Win1", Transition);
    }

    /// <summary>
    /// This is a linear scan by function name. It keeps repeated SetAnim calls on the shared clips
    /// from stacking duplicate end events.
    /// </summary>
    private bool HasEvent(AnimationClip clip, string functionName) {
        foreach (AnimationEvent ev in clip.events) {
            if (ev.functionName == functionName) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The search is depth-first over every descendant and returns the first name match in
    /// pre-order. It returns null when nothing matches.
    /// </summary>
    public Transform GetChildTransform(GameObject _model, string _name) {
        List<GameObject> children = GetAllChild(_model);

        foreach (GameObject go in children) { 
            if (go.name == _name) {
                return go.transform;
            }
        }

        return null;
    }

    private List<GameObject> GetAllChild(GameObject obj) {
        List<GameObject> allChildren = new List<GameObject>();
        GetChildren(obj, ref allChildren);
        return allChildren;
    }

    private void GetChildren(GameObject obj, ref List<GameObject> allChildren) {
        // GetComponentInChildren checks the object itself first, so this is obj's own Transform.
        // Enumerating it yields only the direct children.
        Transform children =  obj.GetComponentInChildren<Transform>();

        if (children.childCount == 0)
          return;

        foreach (Transform child in children) {
            // Each child is added before its own descendants, which gives pre-order.
            allChildren.Add(child.gameObject);
            GetChildren(child.gameObject, ref allChildren);
        }
    }
}
