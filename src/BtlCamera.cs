/*
 * Places the battle camera either by following one transform every frame while aiming at another,
 * or once in front of a target; Disabled stops following and hides the camera.
 */
using UnityEngine;

public class BtlCamera : MonoBehaviour
{
	private const float NormalFieldOfView = 90f;
	private const float TargetFieldOfView = 90f;
	private const float TargetFrontPosX = 2f;
	private const float TargetFrontPosY = 3f;
	private const float TargetFrontPosZ = 1f;

	public Camera cam;
	public bool isFollowing;
	public Transform followingObj;
	public Transform rookObj;

	Vector3 pos;

	void Start ()
	{

	}

	void Update ()
	{
		Following ();
	}

	public void SetFollowing (Transform _following, Transform _rook)
	{
		this.isFollowing = true;
		this.followingObj = _following;
		this.rookObj = _rook;
		this.cam.fieldOfView = NormalFieldOfView;

		this.transform.position = this.followingObj.position;
		this.transform.LookAt(this.rookObj.position);

		this.gameObject.SetActive(true);
	}

	void Following ()
	{
		// Does nothing until SetFollowing has set both transforms.
		if (!this.isFollowing)
			return;

		this.transform.position = this.followingObj.position;
		this.transform.LookAt(this.rookObj.position);
	}

	public void FollowingDisabled()
	{
		this.isFollowing = false;
	}

	public void SetTargetFront (Transform _target)
	{
		this.rookObj = _target;

		Vector3 targetPos = _target.position;
		// Range(0, 10) on ints gives 0 to 9, so each side is picked half the time: x shifts by +2
		// or -2, while y and z are set to the fixed 3 and 1 rather than offset.
		targetPos.x += UnityEngine.Random.Range (0, 10) < 5 ? TargetFrontPosX : -TargetFrontPosX;
		targetPos.z = TargetFrontPosZ;
		targetPos.y = TargetFrontPosY;

		this.transform.position = targetPos;
		this.cam.fieldOfView = TargetFieldOfView;

		this.transform.LookAt(_target.position);
		this.gameObject.SetActive(true);
	}

	public void Disabled()
	{
		this.isFollowing = false;
		this.gameObject.SetActive(false);
	}
}
