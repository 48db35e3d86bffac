/*
 * Runs one node of the board. A Set variant reads the node's master sphere and its next-honeycomb
 * list. It finds each allowed sibling named "Sphere_<id>" and, where a line object exists, makes
 * itself that sibling's parentSphere and assigns the sibling's myLine. It then picks the label and
 * sprites and may call BeginDisp to show the node. Because children get their incoming line during
 * the parent's Set, SetLine or SetLineAcce must run after all nodes are Set. Taps reach OnButton,
 * which forwards unlearned, active nodes to callback.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// スフィアクラス
/// </summary>
public class Sphere : MonoBehaviour
{
	[Header("----- 表示関連 -----")]
	public UISprite						imgSphere;
	public UISprite						imgGear;
	public UISprite						imgNameBg;
	public UILabel						lblName;
	public SphereEletricEffect			bgEffect;

	[Header("----- リンクスフィア -----")]
	public Sphere						parentSphere;

	[Header("----- リンクライン -----")]
	public Transform					linkLineParent;
	/// <summary>
	/// The incoming line from parentSphere, assigned by that parent.
	/// </summary>
	public SphereLineEffect				myLine;

	[Header("----------")]
	public bool							isActive;

	/// <summary>
	/// Comes from is_clear == 1, or becomes true in AppearLinkSphere. Learned nodes never invoke
	/// callback.
	/// </summary>
	public bool							isLearning;

	public Action<Sphere>				callback;

	public LearnSphere					data;
	public LearnAcceSphere				dataAcce;

	public MasterSphere.Param			sphereData;

	/// <summary>
	/// Targets that passed the open-type check, added whether or not a line object was found.
	/// </summary>
	public List<Sphere>					linkSpheres				= new List<Sphere>();
	/// <summary>
	/// Keyed "lineEletric&lt;from&gt;_&lt;to&gt;". Add throws on a repeated key, for example if Set
	/// runs twice on the same node.
	/// </summary>
	public Dictionary<string, SphereLineEffect> dicLinkLine		= new Dictionary<string, SphereLineEffect>();
	



	void Start () {
	}

	void Update () {
	}

	public void Set( LearnSphere _data, Dictionary<int, int> openTypeDic ) {
		GameDataManager gdm = SingletonMonoBehaviour<GameDataManager>.Instance;

		gameObject.SetActive( true );

		data = _data;

		isLearning = ( data.is_clear == 1 );

		sphereData = SingletonMonoBehaviour<MasterDataManager>.Instance.GetSphere( data.sphere_id );

		MasterSphereHoneyCombMap.Param map = SingletonMonoBehaviour<MasterDataManager>.Instance.GetSphereMap( data.board_id, data.honeycomb_id );
		// The list is bracketed and comma-separated: "[3,4]" loses its first and last characters
		// to give "3,4", then splits to "3" and "4". "[]" means no links.
		string nextHoneyCombIds = map.next_honeycomb_id;
		UnitData unit = gdm.SelectUnitGear;

		if( nextHoneyCombIds != "[]" ) {
			nextHoneyCombIds = nextHoneyCombIds.Remove( 0, 1 );
			nextHoneyCombIds = nextHoneyCombIds.Remove( nextHoneyCombIds.Length - 1, 1 );

			string[] targets = nextHoneyCombIds.Split(',');
			foreach( string target in targets ) {
				// A target whose board open_type is above the unit's openSphereType is skipped. A
				// target id missing from openTypeDic makes the indexer throw.
				if( openTypeDic[int.Parse(target)] > unit.openSphereType ) continue;

				Sphere parent = transform.parent.FindChild("Sphere_" + target).GetComponent<Sphere>();

				string name = "lineEletric" + data.honeycomb_id + "_" + target;
				Transform linkLine = linkLineParent.FindChild(name);

				// Without a line object the target is still linked, but its parentSphere and
				// myLine are left unchanged.
				if( linkLine != null ) {
					dicLinkLine.Add( name, linkLine.GetComponent<SphereLineEffect>() );
					parent.parentSphere = this;
					parent.myLine = linkLine.GetComponent<SphereLineEffect>();
				}
				linkSpheres.Add(parent);					
			}
		}

		// status_type 1 takes its name from the skill (ability_type 1), passive (2) or status (3)
		// table. For status, the first positive stat is checked in order hp, sp, power,
		// intelligence, defence, speed and picks the sprite. status_type 2 is the equip-slot node.
		// Any unmatched case keeps the prefab's label and sprites.
		if( sphereData != null ) {
			if(sphereData.status_type == 1 ) {
				if( sphereData.ability_type == 1 ) {
					MasterSkill.Param skill = SingletonMonoBehaviour<MasterDataManager>.Instance.GetSkill( sphereData.ability_id );
					if( skill != null ) {
						lblName.text = skill.name;
						imgSphere.spriteName = "light_05";
						imgGear.spriteName = "gear_03";
					}
				}
				else if( sphereData.ability_type == 2 ) {
					MasterPassiveAbility.Param ability = SingletonMonoBehaviour<MasterDataManager>.Instance.GetPassiveAbility( sphereData.ability_id );
					if( ability != null ) {
						lblName.text = ability.name;
						imgSphere.spriteName = "light_05";
						imgGear.spriteName = "gear_03";
					}
				}
				else if( sphereData.ability_type == 3 ) {
					MasterStatusAbility.Param status = SingletonMonoBehaviour<MasterDataManager>.Instance.GetStatusAbility( sphereData.ability_id );
					if( status != null ) {
						lblName.text = status.name;
						if(status.hp > 0) imgSphere.spriteName = "light_10";
						else if(status.sp > 0) imgSphere.spriteName = "light_11";
						else if(status.power > 0) imgSphere.spriteName = "light_12";
						else if(status.intelligence > 0) imgSphere.spriteName = "light_13";
						else if(status.defence > 0) imgSphere.spriteName = "light_14";
						else if(status.speed > 0) imgSphere.spriteName = "light_15";
					}
				}
			}
			else if(sphereData.status_type == 2 ) {
				lblName.text = "スキル装備枠＋";
				imgSphere.spriteName = "light_01";
				imgGear.spriteName = "gear_03";
			}
		}

		// serverにはじめから習得済のスフィアがあるので
		if( data.honeycomb_id == 1 ) BeginDisp();
		if( gdm.SelectUnitGear.openSphereType >= data.open_type ) BeginDisp();
		if( isLearning ) RotateGear();
	}

	/// <summary>
	/// Accessory variant: the open-type limit is 1 for an evolved accessory and 0 otherwise, and
	/// the node is always shown.
	/// </summary>
	public void Set( LearnAcceSphere _data, Dictionary<int, int> openTypeDic ) {
		GameDataManager gdm = SingletonMonoBehaviour<GameDataManager>.Instance;

		gameObject.SetActive( true );

		dataAcce = _data;

		isLearning = ( dataAcce.is_clear == 1 );

		sphereData = SingletonMonoBehaviour<MasterDataManager>.Instance.GetSphere( dataAcce.sphere_id );

		MasterSphereHoneyCombMap.Param map = SingletonMonoBehaviour<MasterDataManager>.Instance.GetSphereMap( dataAcce.board_id, dataAcce.honeycomb_id );
		AccessoryData aData = SingletonMonoBehaviour<GameDataManager>.Instance.userAccessory.GetAccessoryData(_data.unique_accessory_id);

		string nextHoneyCombIds = map.next_honeycomb_id;
		if( nextHoneyCombIds != "[]" ) {
			nextHoneyCombIds = nextHoneyCombIds.Remove( 0, 1 );
			nextHoneyCombIds = nextHoneyCombIds.Remove( nextHoneyCombIds.Length - 1, 1 );

			string[] targets = nextHoneyCombIds.Split(',');
			foreach( string target in targets ) {
				int	openType			= (aData.isEvo) ? 1 : 0;
				if( openTypeDic[int.Parse(target)] > openType ) continue;
				
				Sphere parent = transform.parent.FindChild("Sphere_" + target).GetComponent<Sphere>();

				string name = "lineEletric" + dataAcce.honeycomb_id + "_" + target;
				Transform linkLine = linkLineParent.FindChild(name);

				if( linkLine != null ) {
					dicLinkLine.Add( name, linkLine.GetComponent<SphereLineEffect>() );
					parent.parentSphere = this;
					parent.myLine = linkLine.GetComponent<SphereLineEffect>();
				}
				linkSpheres.Add(parent);					
			}
		}

		if( sphereData != null ) {
			if(sphereData.status_type == 1 ) {
				if( sphereData.ability_type == 1 ) {
					MasterSkill.Param skill = SingletonMonoBehaviour<MasterDataManager>.Instance.GetSkill( sphereData.ability_id );
					if( skill != null ) {
						lblName.text = skill.name;
						imgSphere.spriteName = "light_05";
						imgGear.spriteName = "gear_03";
					}
				}
				else if( sphereData.ability_type == 2 ) {
					MasterPassiveAbility.Param ability = SingletonMonoBehaviour<MasterDataManager>.Instance.GetPassiveAbility( sphereData.ability_id );
					if( ability != null ) {
						lblName.text = ability.name;
						imgSphere.spriteName = "light_05";
						imgGear.spriteName = "gear_03";
					}
				}
				else if( sphereData.ability_type == 3 ) {
					MasterStatusAbility.Param status = SingletonMonoBehaviour<MasterDataManager>.Instance.GetStatusAbility( sphereData.ability_id );
					if( status != null ) {
						lblName.text = status.name;
						if(status.hp > 0) imgSphere.spriteName = "light_10";
						else if(status.sp > 0) imgSphere.spriteName = "light_11";
						else if(status.power > 0) imgSphere.spriteName = "light_12";
						else if(status.intelligence > 0) imgSphere.spriteName = "light_13";
						else if(status.defence > 0) imgSphere.spriteName = "light_14";
						else if(status.speed > 0) imgSphere.spriteName = "light_15";
					}
				}
			}
			else if(sphereData.status_type == 2 ) {
				lblName.text = "スキル装備枠＋";
				imgSphere.spriteName = "light_01";
				imgGear.spriteName = "gear_03";
			}
		}
		if( isLearning ) RotateGear();
		BeginDisp();
	}

	/// <summary>
	/// Links come from accessorySphereData.dSkillNextHoneycombMap, and the label from the
	/// accessory's passive_skill_id. No master sphere is looked up, so sphereData is left as it
	/// was.
	/// </summary>
	public void SetDefaultSkill( LearnAcceSphere _data, Dictionary<int, int> openTypeDic) {
		GameDataManager gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
		
		gameObject.SetActive( true );
		
		dataAcce = _data;
		isLearning = ( dataAcce.is_clear == 1 );

		string nextHoneyCombIds				= SingletonMonoBehaviour<GameDataManager>.Instance.accessorySphereData.dSkillNextHoneycombMap;
		AccessoryData aData					= SingletonMonoBehaviour<GameDataManager>.Instance.userAccessory.GetAccessoryData(_data.unique_accessory_id);
		MasterPassiveAbility.Param ability	= SingletonMonoBehaviour<MasterDataManager>.Instance.GetPassiveAbility( aData.passive_skill_id );

		if( ability != null ) {
			lblName.transform.parent.gameObject.SetActive(true);
			lblName.text = ability.name;
			imgSphere.spriteName = "light_05";
		}

		if( nextHoneyCombIds != "[]" ) {
			nextHoneyCombIds = nextHoneyCombIds.Remove( 0, 1 );
			nextHoneyCombIds = nextHoneyCombIds.Remove( nextHoneyCombIds.Length - 1, 1 );

			string[] targets = nextHoneyCombIds.Split(',');
			foreach( string target in targets ) {
				int	openType			= (aData.isEvo) ? 1 : 0;
				if( openTypeDic[int.Parse(target)] > openType ) continue;

				Sphere parent = transform.parent.FindChild("Sphere_" + target).GetComponent<Sphere>();

				string name = "lineEletric" + dataAcce.honeycomb_id + "_" + target;
				Transform linkLine = linkLineParent.FindChild(name);

				if( linkLine != null ) {
					dicLinkLine.Add( name, linkLine.GetComponent<SphereLineEffect>() );
					parent.parentSphere = this;
					parent.myLine = linkLine.GetComponent<SphereLineEffect>();
				}
				linkSpheres.Add(parent);
			}
		}

		if( isLearning ) RotateGear();

		BeginDisp();
	}
	
	/// <summary>
	/// Enables outgoing lines to linked nodes whose open_type the unit has reached, then sets the
	/// incoming line's learned state.
	/// </summary>
	public void SetLine () {
		foreach( var item in linkSpheres ) {
			if( SingletonMonoBehaviour<GameDataManager>.Instance.SelectUnitGear.openSphereType >=  item.data.open_type ) {
				string dicName = "lineEletric" + data.honeycomb_id + "_" + item.data.honeycomb_id;
				if( dicLinkLine.ContainsKey( dicName ) ) {
						dicLinkLine[dicName].gameObject.SetActive( true );
				}
			}
		}
		
		if( myLine != null ) myLine.Set( isLearning );
	}

	/// <summary>
	/// No open-type check here; the accessory Set variants already filtered the targets.
	/// </summary>
	public void SetLineAcce () {
		foreach( var item in linkSpheres ) {
			string dicName = "lineEletric" + dataAcce.honeycomb_id + "_" + item.dataAcce.honeycomb_id;
			if( dicLinkLine.ContainsKey( dicName ) ) {
					dicLinkLine[dicName].gameObject.SetActive( true );
			}
		}
		if( myLine != null ) myLine.Set( isLearning );
	}

	/// <summary>
	/// 情報表示開始
	/// </summary>
	public void BeginDisp() {
		imgSphere.gameObject.SetActive(true);
		imgGear.gameObject.SetActive(true);
		imgNameBg.color = Color.white;

		bgEffect.SetLearnParticle(isLearning);

		isActive = true;
	}

	/// <summary>
	/// 歯車回す
	/// </summary>
	public void RotateGear() {
		// Loops the gear one turn every 5 seconds about the z axis.
		TweenRotation tween = TweenRotation.Begin( imgGear.gameObject, 5.0f, Quaternion.AngleAxis(359.9f, new Vector3(0, 0, 1)) );
		tween.style = UITweener.Style.Loop;
	}

	/// <summary>
	/// Marks the node learned and plays the learn effect on it and its incoming line. The gear
	/// rotation is started separately by the caller.
	/// </summary>
	public void AppearLinkSphere() {
		isLearning = true;
		bgEffect.LearnSphereEffect();
		if( myLine != null ) myLine.LearnEffect();
	}

	public void AppearLinkSphereAcce() {
		isLearning = true;
		bgEffect.LearnSphereEffect();
		if( myLine != null ) myLine.LearnEffect();
	}

	public void SelectDisp( bool _isSelect = true) {
		bgEffect.SetSelect( _isSelect );
		if( myLine != null ) myLine.SetSelect( _isSelect );
	}

	/// <summary>
	/// スフィアを選択した時の処理
	/// </summary>
	public void OnButton() {
		// A learned node still plays the sound but stops before callback.
		if( isActive == false ) return;

		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");

		if( isLearning == true ) return;

		if( callback != null ) callback( this );
	}

	public void SetBtnOwn() {
		UIButton btn = gameObject.GetComponent<UIButton>();
		// Clearing first leaves OnButton as the only click handler.
		btn.onClick.Clear();
		EventDelegate.Add( btn.onClick, ()=> { OnButton(); } );
	}
}
