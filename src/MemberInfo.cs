/*
 * Shows one party slot: either a unit, with its full image loaded from an asset bundle, its
 * element icon and its level, or an empty state. Both SetInfo overloads do the same display steps,
 * one from a unit id looked up in the user's units and one from a UnitData passed in.
 * ShowStartUnitSetup and ShowStartUnitAnim are meant to be called in that order: the first lifts
 * the image to y 180 and the second slides it down to y -13.
 */
using UnityEngine;

public class MemberInfo : MonoBehaviour
{
  public UITexture texUnit;
  public UISprite imgElement;
  public UISprite imgCircle;
  public GameObject imgSpot;
  public GameObject emptyGroup;
  public GameObject lvGroup;

  public UISprite[] imgLevels;
  public UILabel lblLvValue;

  // Use this for initialization
  void Start ()
  {
  }

  // Update is called once per frame
  void Update ()
  {
  }

  public void SetInfo (int _id)
  {
    UnitData unit = SingletonMonoBehaviour<GameDataManager>.Instance.userUnit.GetUnitData(_id);

    string unitTexPath = AssetBundlePath.GetUnitPath(unit.unitId);

    texUnit.mainTexture = AssetBundleManager.Instance.GetAsset<Texture>(unitTexPath, "image_full");
    imgCircle.spriteName = "deck_circleud";
    
    imgSpot.SetActive(true);
    texUnit.gameObject.SetActive(true);

    imgElement.spriteName = "element_" + unit.element;
    imgElement.gameObject.SetActive(true);

    lblLvValue.text = unit.lv.ToString();
    // At maximum level the number is replaced by "MAX" in red. The else branch resets the colour
    // to white because the same slot is reused for other units.
    if (unit.lv == unit.maxLv)
    {
      lblLvValue.text = "MAX";
      lblLvValue.color = Color.red;
    }
    else
    {
      lblLvValue.color = Color.white;
    }

    lvGroup.SetActive(true);

    emptyGroup.SetActive(false);
  }

  /// <summary>
  /// A null unit returns at once and leaves whatever the slot showed before.
  /// </summary>
  public void SetInfo (UnitData _unit)
  {
    if (_unit == null) {
      return;
    }

    UnitData unit = _unit;

    string unitTexPath = AssetBundlePath.GetUnitPath(unit.unitId);

    texUnit.mainTexture = AssetBundleManager.Instance.GetAsset<Texture>(unitTexPath, "image_full");
    imgCircle.spriteName = "deck_circleud";
    
    imgSpot.SetActive(true);
    texUnit.gameObject.SetActive(true);

    imgElement.spriteName = "element_" + unit.element;
    imgElement.gameObject.SetActive(true);

    lblLvValue.text = unit.lv.ToString();
    if (unit.lv == unit.maxLv)
    {
      lblLvValue.text = "MAX";
      lblLvValue.color = Color.red;
    }
    else
    {
      lblLvValue.color = Color.white;
    }

    lvGroup.SetActive(true);

    emptyGroup.SetActive(false);
  }

  /// <summary>
  /// Hides the image, spot and level group and shows the empty group. The element and circle
  /// sprites keep their last values but stay in place.
  /// </summary>
  public void SetEmpty ()
  {
    texUnit.mainTexture = null;
    texUnit.gameObject.SetActive(false);

    imgSpot.SetActive(false);
    lvGroup.SetActive(false);

    emptyGroup.SetActive(true);
  }

  /// <summary>
  /// Only y changes; x and z keep their current values, so the slide in ShowStartUnitAnim is purely
  /// vertical.
  /// </summary>
  public void ShowStartUnitSetup ()
  {
    GameObject tmp = texUnit.gameObject;
    Vector3 pos = tmp.transform.localPosition;
    pos.y = 180f;
    tmp.transform.localPosition = pos;
  }  

  public void ShowStartUnitAnim ()
  {
    GameObject tmp = texUnit.gameObject;
    Vector3 pos = tmp.transform.localPosition;
    pos.y = -13f;
    // A 0.2 s tween to y -13. The tween component is destroyed when it finishes, so each call
    // starts from a fresh TweenPosition.
    TweenPosition tp = TweenPosition.Begin(tmp, 0.2f, pos);
    EventDelegate.Set(tp.onFinished, delegate() {
      Destroy(tp);
    });
  }
}
