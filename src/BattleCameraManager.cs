/*
 * Places the 3D field camera and the model camera together, at one position looking at one point
 * chosen for each battle moment (command, spell, skill, attack, win, loss); the 2D UI camera is
 * never moved. Every placement goes through SetPose, which records the pose in nowPos and nowLook
 * before applying it to both cameras. Shake jitters around that recorded pose and returns to it
 * when done. Methods that use basePos keep the field default until UpdateBasePosition recomputes
 * it from the group sizes.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// バトルのカメラ管理。3Dカメラ(フィールド)・モデルカメラ(ユニット)を行動に合わせて置き、
/// 2Dカメラ(UI)はそのまま。カリングマスクでユニットレイヤーの表示を切り替える
/// </summary>
public class BattleCameraManager : SingletonMonoBehaviour<BattleCameraManager>
{
	public Camera camera3D;
	public Camera modelCamera;
	public Camera camera2D;

	// 基本位置 (パーティ越しに敵グループを見る)
	private Vector3 basePos = new Vector3(0f, 3f, 9f);
	private Vector3 baseLook = new Vector3(0f, 1f, BattleUnitManager.EnemyGroupPosZ);
	private Vector3 nowPos;
	private Vector3 nowLook;
	private Coroutine shakeCoroutine;

	/// <summary>
	/// レイヤーの表示切替 (3Dカメラとモデルカメラ)
	/// </summary>
	public void SetLayerCullingMask(string _layerName, bool _isView)
	{
		// NameToLayer gives a negative value for an unknown name, so an unknown layer leaves both
		// masks unchanged.
		int layer = LayerMask.NameToLayer(_layerName);
		if (layer < 0) return;
		foreach (Camera cam in new Camera[] { camera3D, modelCamera })
		{
			if (cam == null) continue;
			if (_isView) cam.cullingMask |= (1 << layer);
			else cam.cullingMask &= ~(1 << layer);
		}
	}

	/// <summary>
	/// 敵グループの幅から基本位置を決め直す
	/// </summary>
	public void UpdateBasePosition()
	{
		BattleUnitManager bum = BattleUnitManager.Instance;
		Vector3 enemy = bum.GetEnemyGroupCenterPos();
		// The wider group sets the distance: with width 5 the camera sits at height 3.5 and at
		// PlayerGroupPosZ plus 8.
		float width = Mathf.Max(bum.totalEnemyGroupSize, bum.totalPlayerGroupSize);
		basePos = new Vector3(enemy.x, 2f + width * 0.3f, BattleUnitManager.PlayerGroupPosZ + 4f + width * 0.8f);
		baseLook = new Vector3(enemy.x, 1f, BattleUnitManager.EnemyGroupPosZ);
	}

	/// <summary> 行動選択時の位置 </summary>
	public void SetCommandPosition()
	{
		SetPose(basePos, baseLook);
	}

	/// <summary> 基本位置へ戻す (揺れも止める) </summary>
	public void Reset3DCam(bool _isStopShake)
	{
		// Without stopping, a running shake goes on around the new pose, because it reads nowPos
		// every frame.
		if (_isStopShake && shakeCoroutine != null)
		{
			StopCoroutine(shakeCoroutine);
			shakeCoroutine = null;
		}
		SetPose(basePos, baseLook);
	}

	/// <summary> グループ全体が見える位置 </summary>
	public void SetMemberViewPosition(BattleTypes.GroupType _type)
	{
		BattleUnitManager bum = BattleUnitManager.Instance;
		if (_type == BattleTypes.GroupType.Player)
		{
			Vector3 center = bum.GetPlayerGroupCenterPos();
			SetPose(new Vector3(center.x, 2.5f, BattleUnitManager.EnemyGroupPosZ - 2f), new Vector3(center.x, 1f, BattleUnitManager.PlayerGroupPosZ));
		}
		else
		{
			SetPose(basePos, baseLook);
		}
	}

	/// <summary> 詠唱中の行動ユニットを映す </summary>
	public void SetSpellPosition()
	{
		FocusUnit(BattleUnitManager.Instance.actionUnit, 4f);
	}

	/// <summary> 祝福 (少し引いた位置から) </summary>
	public void SetBlessPosition()
	{
		FocusUnit(BattleUnitManager.Instance.actionUnit, 7f);
	}

	/// <summary> 全体スキル (引いて全体を映す) </summary>
	public void SetSkillAllCamera(float _distance)
	{
		// With the default basePos and a distance of 2, the camera moves from (0, 3, 9) to (0, 5,
		// 11) and still looks at baseLook.
		SetPose(basePos + new Vector3(0f, _distance, _distance), baseLook);
	}

	/// <summary> スキル固有カメラ (対象グループを映す) </summary>
	public void SetSkillCamera(string _cameraName)
	{
		Debug.Log("SetSkillCamera " + _cameraName);
		SkillNormalCamera();
	}

	/// <summary> 通常スキル (対象グループを映す) </summary>
	public void SkillNormalCamera()
	{
		BtlUnitControl unit = BattleUnitManager.Instance.actionUnit;
		BattleTypes.GroupType type = BattleTypes.GroupType.Enemy;
		// With no acting unit or no action data, the enemy group is shown.
		if (unit != null && unit.actionData != null) type = unit.actionData.groupType;
		SetMemberViewPosition(type);
	}

	/// <summary> 必殺スキルの発動ユニットを映す </summary>
	public void SetBurstSkillCam(BtlUnitControl _unit, string _cameraName)
	{
		Debug.Log("SetBurstSkillCam " + _cameraName);
		FocusUnit(_unit, 3f);
	}

	/// <summary> 勝利時 (パーティを映す) </summary>
	public void ClearCamera()
	{
		SetMemberViewPosition(BattleTypes.GroupType.Player);
	}

	/// <summary> 敗北時 (高い位置から全体) </summary>
	public void LoseCamera()
	{
		// The camera looks at the world origin rather than at baseLook.
		SetPose(basePos + new Vector3(0f, 3f, 2f), Vector3.zero);
	}

	/// <summary> 通常攻撃 (攻撃するユニットと対象を横から) </summary>
	public void PlacementAttack(BtlUnitControl _unit)
	{
		if (_unit == null) return;
		// Without a target, the camera frames the midpoint between the unit and baseLook from 6
		// units along +x.
		Vector3 target = (_unit.targetCtrl != null) ? _unit.targetCtrl.transform.position : baseLook;
		Vector3 mid = Vector3.Lerp(_unit.transform.position, target, 0.5f);
		SetPose(mid + new Vector3(6f, 2.5f, 0f), mid + Vector3.up);
	}

	/// <summary>
	/// 揺れ (強さ, x・y方向の向き(0なら両方), 秒)
	/// </summary>
	public void Shake(float _power, float _x, float _y, float _time)
	{
		if (shakeCoroutine != null) StopCoroutine(shakeCoroutine);
		// The power is scaled down, so a power of 5 gives offsets of up to ±0.5.
		shakeCoroutine = StartCoroutine(IE_Shake(_power * 0.1f, _x, _y, _time));
	}

	private IEnumerator IE_Shake(float _amount, float _x, float _y, float _time)
	{
		float time = 0f;
		while (time < _time)
		{
			// An axis jitters when both directions are 0 or when its own value is non-zero; _x = 1
			// with _y = 0 shakes only sideways.
			float x = (_x == 0f && _y == 0f) || _x != 0f ? Random.Range(-_amount, _amount) : 0f;
			float y = (_x == 0f && _y == 0f) || _y != 0f ? Random.Range(-_amount, _amount) : 0f;
			// The same offset is added to the position and the look point, so the view shifts
			// without turning.
			Apply(nowPos + new Vector3(x, y, 0f), nowLook + new Vector3(x, y, 0f));
			time += Time.deltaTime;
			yield return null;
		}
		Apply(nowPos, nowLook);
		shakeCoroutine = null;
	}

	// ユニットの正面から映す
	private void FocusUnit(BtlUnitControl _unit, float _distance)
	{
		if (_unit == null) return;
		Vector3 pos = _unit.transform.position;
		// Player units are framed from the negative z side and enemies from the positive side.
		float dir = _unit.isPlayer ? -1f : 1f;
		SetPose(pos + new Vector3(0f, 1.5f, dir * _distance), pos + Vector3.up);
	}

	private void SetPose(Vector3 _pos, Vector3 _look)
	{
		nowPos = _pos;
		nowLook = _look;
		Apply(_pos, _look);
	}

	/// <summary>
	/// Shake calls this directly so that nowPos and nowLook keep the unshaken pose.
	/// </summary>
	private void Apply(Vector3 _pos, Vector3 _look)
	{
		foreach (Camera cam in new Camera[] { camera3D, modelCamera })
		{
			if (cam == null) continue;
			cam.transform.position = _pos;
			cam.transform.LookAt(_look);
		}
	}
}
