/*
 * Shows a slide-in panel that compares the ability a unit has in the slot picked by
 * GameDataManager.equipAbilityIndex with a candidate ability. Set fills both halves from master
 * data and tweens the panel to y -320. OnOkButton plays a sound and hands off to okCallback
 * without closing the panel. OnCloseButton tweens it to y -900, fires closeCallback once and
 * deactivates it. isBtn is set by either button and is cleared only when the opening tween of Set
 * finishes, so after any press the panel ignores further presses until Set runs again.
 */
using UnityEngine;

public class UnitSkillChangeWindow : MonoBehaviour
{
	public GameObject nowEquipSkill;
	public UISprite imgNowSkill;
	public UILabel lblNowName;
	public UILabel lblNowSp;
	public UILabel lblNowDescription;
	public GameObject imgNowEquip;
	public UISprite imgNewSkill;
	public UILabel lblNewName;
	public UILabel lblNewSp;
	public UILabel lblNewDescription;
	public System.Action okCallback;
	public System.Action closeCallback;

	/// <summary>
	/// Assigned by Set before SetNowAbilityInfo runs, because that method reads this unit's equip
	/// arrays.
	/// </summary>
	UnitData unitData;
	public bool isBtn;

	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start()
	{
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update()
	{			
	}

	/// <summary>
	/// unitData must be stored before SetNowAbilityInfo is called. The tween runs 0.2 seconds, and
	/// its finish handler clears isBtn and removes the tween component.
	/// </summary>
	public void Set(UnitData _unitData, AbilityData _data){

		unitData = _unitData;

		SetNowAbilityInfo();
		SetNewAbilityInfo(_data);
		gameObject.SetActive(true);
	
		TweenPosition tp = TweenPosition.Begin(gameObject,0.2f,new Vector3(0f,-320f,0f));

		EventDelegate.Set(tp.onFinished, delegate(){
			isBtn=false;
			Destroy(tp);
		});
			
	}

	/// <summary>
	/// Only OnCloseButton calls this. The callback is cleared after it runs, so a later close calls
	/// nothing unless the owner assigns closeCallback again. isBtn stays true here.
	/// </summary>
	void Remove(){
		TweenPosition tp = TweenPosition.Begin(gameObject,0.2f,new Vector3(0f,-900f,0f));

		EventDelegate.Set(tp.onFinished, delegate(){
			if(closeCallback != null){
				closeCallback();
			}
			closeCallback = null;
			gameObject.SetActive(false);
            Destroy(tp);
		});
	}

	/// <summary>
	/// Reads the arena or the regular equip array depending on isArenaScene, at the shared
	/// equipAbilityIndex. An id above zero means the slot is filled. Zero or below blanks the
	/// labels and hides the equipped badge.
	/// </summary>
	void SetNowAbilityInfo(){
		var gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
		var abilityId = gdm.isArenaScene ? unitData.equipArenaAbilityUniqueIds[gdm.equipAbilityIndex] : unitData.equipAbilityUniqueIds[gdm.equipAbilityIndex];

		if(abilityId > 0){
			AbilityData data = gdm.abilityBox.GetData(abilityId);
			imgNowSkill.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.skillListAtlas;
			switch(data.type){
				case 1:	// スキル
					MasterSkill.Param skillParam = SingletonMonoBehaviour<MasterDataManager>.Instance.GetSkill(data.skillId);
					lblNowName.text = skillParam.name;
					lblNowDescription.text = skillParam.short_desc;
					// The SP label is a prefix plus the cost, e.g. need_sp 12 gives "SP12". The
					// sprite name is icon_id padded to two digits, e.g. 5 gives "05".
					lblNowSp.text = "SP" + skillParam.need_sp;
					imgNowSkill.spriteName = skillParam.icon_id.ToString("D2");
					break;
				case 2:	// パッシブ
					MasterPassiveAbility.Param passiveParam = SingletonMonoBehaviour<MasterDataManager>.Instance.GetPassiveAbility(data.skillId);
					lblNowName.text = passiveParam.name;
					lblNowDescription.text = passiveParam.short_desc;
					lblNowSp.text = string.Empty;
					imgNowSkill.spriteName = passiveParam.icon_id.ToString("D2");
					break;
			}
		}else{
			lblNowName.text = string.Empty;
			lblNowDescription.text = string.Empty;
			lblNowSp.text = string.Empty;
			imgNowEquip.SetActive(false);
		}
	}

	/// <summary>
	/// Mirrors the current-slot half for the candidate ability. A type other than 1 or 2 leaves the
	/// previous texts in place.
	/// </summary>
	void SetNewAbilityInfo(AbilityData _data){
		imgNewSkill.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.skillListAtlas;
		switch(_data.type){
			case 1:	// スキル
				MasterSkill.Param skillParam = SingletonMonoBehaviour<MasterDataManager>.Instance.GetSkill(_data.skillId);
				lblNewName.text = skillParam.name;
				lblNewDescription.text = skillParam.short_desc;
				lblNewSp.text = "SP" + skillParam.need_sp;
				imgNewSkill.spriteName = skillParam.icon_id.ToString("D2");
				break;
			case 2:	// パッシブ
				MasterPassiveAbility.Param passiveParam = SingletonMonoBehaviour<MasterDataManager>.Instance.GetPassiveAbility(_data.skillId);
				lblNewName.text = passiveParam.name;
				lblNewDescription.text = passiveParam.short_desc;
				lblNewSp.text = string.Empty;
				imgNewSkill.spriteName = passiveParam.icon_id.ToString("D2");
				break;
		}
	}

	public void OnOkButton()
	{
		// The check-then-set pattern lets only the first press act. It is not undone here, so the
		// okCallback owner decides what happens next.
		if(isBtn == true){return;}
		isBtn = true;
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
		if(okCallback != null){
			okCallback();
		}
	}

	public void OnCloseButton()
	{
		if(isBtn){return;}
		isBtn = true;
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("dialog_ng");
		Remove();
	}
}
