/*
 * Shows a unit as a 2D image or as a rotatable 3D model, both loaded from the same asset bundle.
 * InitUnitImage(int, Action) loads the bundle, then its string overload sets the texture, replaces
 * any earlier model under model3D, switches its materials to a rim shader and finds its Animator.
 * That loading must finish before the 3D button, drags or clicks, which use model3D, anim and
 * rotateNum. OnModelChgBtn toggles isModel3D, ChangeModel shows the matching view, and isInitPos
 * lets the 3D height be measured once per model.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UnitDetailCommon : MonoBehaviour
{
	public UITexture texUnit;

	private GameObject modelObj;

	[Header("----- 3Dモデル表示切替 -----")]
	public GameObject btn3dModel;

	private Animator anim;

	private ModelAnimationCallback mac;

	public GameObject model2D;

	public GameObject model3D;

	private float Transition = 0.1f;

	[NonSerialized]
	public bool isModel3D;

	protected Action<bool> modelChgCallback;

	/// <summary>
	/// Set once the first switch to 3D has positioned model3D; cleared when a model is replaced, so
	/// the next switch measures again.
	/// </summary>
	private bool isInitPos;

	/// <summary>
	/// Height used when the model has no Center object or its Center sits below 300.
	/// </summary>
	private float defaultPosY = 120f;

	/// <summary>
	/// Accumulated Euler rotation; each model starts at 180 degrees on Y, and each drag step adds
	/// or subtracts 10.
	/// </summary>
	private Vector3 rotateNum = Vector3.zero;

	private readonly float rotateSpd = 10f;

	/// <summary>
	/// The texture stays hidden at alpha 0 until the bundle loads; on failure it stays hidden and
	/// the callback is not called.
	/// </summary>
	protected void InitUnitImage(int unitId, Action<Texture> _callback = null)
	{
		Debug.Log("++ unitId : " + unitId);
		texUnit.mainTexture = null;
		texUnit.alpha = 0f;
		string bundlePath = AssetBundlePath.GetUnitPath(unitId);
		AssetBundleManager.Instance.LoadAssetBundle(bundlePath, delegate(bool _isSuccess, string _error)
		{
			if (_isSuccess)
			{
				InitUnitImage(unitId, bundlePath);
				if (_callback != null)
				{
					_callback(AssetBundleManager.Instance.GetAsset<Texture>(bundlePath, "image_full"));
				}
			}
			else
			{
				Debug.Log("ロード失敗 : " + _error);
			}
		});
	}

	protected void InitUnitImage(int unitId, string path)
	{
		// Assumes the bundle is already loaded; the texture and the model come from the same path.
		texUnit.mainTexture = AssetBundleManager.Instance.GetAsset<Texture>(path, "image_full");
		texUnit.alpha = 1f;
		if (modelObj != null)
		{
			UnityEngine.Object.Destroy(modelObj);
			model3D.transform.localPosition = new Vector3(0f, 0f, -500f);
			isInitPos = false;
		}
		string modelBundlePath = AssetBundlePath.GetUnitPath(unitId);
		string modelAssetName = AssetBundlePath.GetUnitAssetName(unitId);
		GameObject originalObj = AssetBundleManager.Instance.GetAsset<GameObject>(modelBundlePath, modelAssetName);
		model3D.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
		modelObj = UnityEngine.Object.Instantiate(originalObj, Vector3.zero, Quaternion.identity);
		modelObj.name = "unit_" + modelAssetName;
		modelObj.transform.SetParent(model3D.transform);
		modelObj.transform.localPosition = Vector3.zero;
		modelObj.transform.localScale = new Vector3(1f, 1f, 1f);
		SetModelLayer(modelObj, model3D.layer);
		model3D.transform.localPosition = new Vector3(0f, 0f, -500f);
		model3D.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
		rotateNum = new Vector3(0f, 180f, 0f);
		model3D.transform.localScale = new Vector3(150f, 150f, 150f);
		// Every material on every skinned renderer under model3D gets the rim shader, with a red
		// rim, rim minimum 1 and render queue 2000. Reading materials gives this renderer's own
		// instances, so shared assets are untouched.
		List<SkinnedMeshRenderer> smrList = new List<SkinnedMeshRenderer>();
		List<GameObject> allChilds = GetAllChild(model3D);
		foreach (GameObject child in allChilds)
		{
			SkinnedMeshRenderer smr = child.GetComponent<SkinnedMeshRenderer>();
			if (smr != null)
			{
				smrList.Add(smr);
			}
		}
		Debug.Log(" smrList.Count " + smrList.Count);
		float minRim = 1f;
		foreach (SkinnedMeshRenderer smrr in smrList)
		{
			Debug.Log("smr.materials.Length " + smrr.materials.Length);
			Material[] materials = smrr.materials;
			foreach (Material m in materials)
			{
				m.shader = Shader.Find("Custom/UnlitTextureRim");
				m.SetColor("_RimColor", Color.red);
				m.SetFloat("_MultiplyRimColorByColor", 1f);
				m.SetFloat("_RimMin", minRim);
				m.renderQueue = 2000;
			}
		}
		// A new model always opens in the 2D view.
		isModel3D = false;
		ChangeModel();
		anim = modelObj.GetComponent<Animator>();
		mac = modelObj.GetComponent<ModelAnimationCallback>();
		// If the root has no Animator, one is looked up on a child named "c" plus the id, such as
		// "c12" for unit 12; if neither exists, the next line throws.
		if (anim == null)
		{
			Transform t = GetChildTransform(modelObj, "c" + unitId);
			anim = t.gameObject.GetComponent<Animator>();
			mac = t.gameObject.GetComponent<ModelAnimationCallback>();
		}
		anim.enabled = true;
	}

	/// <summary>
	/// Applies the layer to obj and, by default, to every descendant; a null obj is ignored.
	/// </summary>
	private void SetModelLayer(GameObject obj, int layerNo, bool needSetChildrens = true)
	{
		if (!(obj == null))
		{
			obj.layer = layerNo;
			if (needSetChildrens)
			{
				foreach (Transform item in obj.transform)
				{
					SetModelLayer(item.gameObject, layerNo, needSetChildrens);
				}
			}
		}
	}

	protected void ChangeModel()
	{
		model2D.SetActive(!isModel3D);
		model3D.SetActive(isModel3D);
		btn3dModel.SetActive(isModel3D);
		if (modelChgCallback != null)
		{
			modelChgCallback(obj: isModel3D);
		}
	}

	public virtual void OnModelChgBtn()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
		isModel3D = !isModel3D;
		ChangeModel();
		// The height is worked out only on the first switch to 3D after a model loads.
		if (isModel3D && !isInitPos)
		{
			List<GameObject> allChilds = GetAllChild(model3D);
			GameObject headObj = null;
			GameObject centerObj = null;
			foreach (GameObject child in allChilds)
			{
				if (child.name == "Head")
				{
					headObj = child;
				}
				if (child.name == "Center")
				{
					centerObj = child;
				}
			}
			Vector3 basePosition = model3D.transform.position;
			float centerY = 0f;
			Vector3 keepPosition = model3D.transform.localPosition;
			// The Head pass only logs the head height in model3D's local space, then puts the
			// position back.
			if (headObj != null)
			{
				model3D.transform.position = new Vector3(0f, headObj.transform.position.y, basePosition.z);
				Debug.Log("model3D GameObject Head localPosition.y = " + model3D.transform.localPosition.y);
				model3D.transform.transform.localPosition = keepPosition;
			}
			if (centerObj != null)
			{
				// Setting model3D's world Y to the Center's and then reading localPosition.y
				// converts that height into local units for centerY.
				model3D.transform.position = new Vector3(0f, centerObj.transform.position.y, basePosition.z);
				centerY = model3D.transform.localPosition.y;
				Debug.Log("model3D GameObject Center localPosition.y = " + model3D.transform.localPosition.y);
			}
			else
			{
				Debug.LogWarning("this model dont have Center");
			}
			float govVal = 300f;
			// Ignores its argument and uses centerY: a Center at 400 gives 400 / 2 - 180 = 20,
			// while 250 falls under 300 and uses defaultPosY, 120.
			Func<float, float> AdjustCulcY = (float num) => centerY / 2f - 180f;
			if (centerObj == null || centerY < govVal)
			{
				Debug.Log("set model3D defaultPosY = " + defaultPosY);
				model3D.transform.localPosition = new Vector3(0f, defaultPosY, -500f);
			}
			else
			{
				Debug.Log("set model3D AdjustCulcY(centerY) = " + AdjustCulcY(centerY));
				model3D.transform.localPosition = new Vector3(0f, AdjustCulcY(centerY), -500f);
			}
			isInitPos = true;
		}
	}

	public void RandamAct()
	{
		AnimationClip[] clips = anim.runtimeAnimatorController.animationClips;
		List<AnimationClip> acts = new List<AnimationClip>();
		AnimationClip[] array = clips;
		foreach (AnimationClip clip in array)
		{
			// Clips whose names contain any of these case-sensitive words are skipped.
			if (!clip.name.Contains("Idle") && !clip.name.Contains("Death") && !clip.name.Contains("Wake") && !clip.name.Contains("Jump") && !clip.name.Contains("Walk") && !clip.name.Contains("Damage") && !clip.name.Contains("Guard") && !clip.name.Contains("Save"))
			{
				acts.Add(clip);
			}
		}
		if (acts.Count == 0)
		{
			return;
		}
		// Range with ints excludes the maximum, so any kept clip can be picked; the clip name is
		// used as the state name for the cross-fade.
		int btnNum = UnityEngine.Random.Range(0, acts.Count);
		Debug.Log("Start anim : Clip name = [" + acts[btnNum].name + "] number = [" + btnNum + "]");
		anim.CrossFadeInFixedTime(acts[btnNum].name, Transition);
	}

	public void OnDraggingUp()
	{
	}

	public void OnDraggingDown()
	{
	}

	public void OnDraggingLeft()
	{
		if (isModel3D)
		{
			// Only in the 3D view; dragging left adds 10 degrees around Y, dragging right
			// subtracts them.
			rotateNum = new Vector3(rotateNum.x, rotateNum.y + rotateSpd, rotateNum.z);
			model3D.transform.localRotation = Quaternion.Euler(rotateNum.x, rotateNum.y, rotateNum.z);
		}
	}

	public void OnDraggingRight()
	{
		if (isModel3D)
		{
			rotateNum = new Vector3(rotateNum.x, rotateNum.y - rotateSpd, rotateNum.z);
			model3D.transform.localRotation = Quaternion.Euler(rotateNum.x, rotateNum.y, rotateNum.z);
		}
	}

	public void OnClick()
	{
		if (isModel3D)
		{
			RandamAct();
		}
	}

	public Transform GetChildTransform(GameObject _model, string _name)
	{
		List<GameObject> allChilds = GetAllChild(_model);
		foreach (GameObject child in allChilds)
		{
			if (child.name == _name)
			{
				return child.transform;
			}
		}
		return null;
	}

	private List<GameObject> GetAllChild(GameObject obj)
	{
		List<GameObject> allChilds = new List<GameObject>();
		GetChildren(obj, ref allChilds);
		return allChilds;
	}

	private void GetChildren(GameObject obj, ref List<GameObject> allChildren)
	{
		// GetComponentInChildren on a Transform returns obj's own transform, so this walks obj's
		// children depth-first, adding each child before its own children.
		Transform parent = obj.GetComponentInChildren<Transform>();
		if (parent.childCount != 0)
		{
			foreach (Transform child in parent)
			{
				allChildren.Add(child.gameObject);
				GetChildren(child.gameObject, ref allChildren);
			}
		}
	}
}
