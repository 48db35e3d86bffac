/*
 * Moves a unit along a named iTween path, plays its run animation and turns it to face its motion
 * each frame; entering any trigger stops it, plays idle and invokes the callback.
 */
using UnityEngine;

public class WorldUnitOperation : MonoBehaviour
{
    [SerializeField, Header("----- ユニット関連 -----")]
    public bool isMove;
    public Animator anim;
    private Vector3 prev;
    public WorldSceneState sceneState;

    public System.Action callback;

    public float time = 15f;

    public string pathName = "Path1";

    void Start()
    {
 
    }

    void Update()
    {
        if (isMove == false) { return; }

        var move = transform.position - prev;
        // Turning only above a small threshold keeps the facing when the unit barely moves between
        // frames.
        if (move.magnitude > 0.0005f)
        {
            transform.rotation = Quaternion.LookRotation(move);
        }
        prev = transform.position;
    }

    public void MoveStart() {
        iTween.MoveTo(this.gameObject,
            iTween.Hash("path", iTweenPath.GetPath(pathName),
                    "time", this.time,
                    "delay", 0.1f,
                    "easetype", iTween.EaseType.easeOutSine));

        // Resets prev so the first Update measures motion from the start point.
        prev = transform.position;

        anim.Play("Run");
        isMove = true;
    }


    void OnTriggerEnter(Collider collider) {
        Debug.Log("----- OnTriggerEnter -----");
        Debug.Log(collider.gameObject.name);

        anim.Play("Idle");
        isMove = false;

        if (this.callback != null)
        {
            this.callback();
        }
    }
}
