/*
 * Shows a popup with the trust reward of a unit or an accessory. Set opens the container with a
 * short vertical scale-in and loads the icon from an asset bundle while a connecting indicator is
 * shown. It then fills the reward name, icon, description and star row from master data. The OK
 * button plays a sound, starts the scale-out that deactivates the object, and runs the callback
 * saved by Set.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// 限界突破魔者信頼度確認ウィンドウ
/// </summary>
public class StrengthResultTrustGetWindow : MonoBehaviour
{
	/// <summary>
	/// Scaled on Y to open and close the window: Set tweens its localScale from y = 0 to 1, and End
	/// tweens it back to 0.
	/// </summary>
	public GameObject container;
	public UITexture texIcon;
	public UISprite imgRewardIcon;
	public UILabel lblRewardName;
	public UILabel lblRewardDesc;
	public UIGrid starGrid;
	/// <summary>
	/// Stars are filled from the left: the first N are shown, where N is the skill level or passive
	/// rarity, so N is expected to be between 0 and stars.Count.
	/// </summary>
	public List<GameObject> stars;

	/// <summary>
	/// Saved by Set and run by OnOkButton; each later Set replaces it.
	/// </summary>
	private Action callback;

	// Use this for initialization
	void Start ()
	{
	}

	// Update is called once per frame
	void Update ()
	{
	}

	/// <summary>
	/// 信頼度報酬ウィンドウのセットアップ
	/// </summary>
	/// <param name="_type">0:魔者 それ以外:アクセサリ</param>
	/// <param name="_id">魔者ID またはアクセサリID</param>
	/// <param name="_callback">OKボタン押下時のコールバック</param>
	public void Set(int _type, int _id, Action _callback)
	{
		gameObject.SetActive(true);

		// Collapses the container to zero height first, so the 0.1 s tween grows it from a flat
		// line to full size.
		container.transform.localScale = new Vector3(1f, 0f, 1f);
		TweenScale ts = TweenScale.Begin(container, 0.1f, Vector3.one);
		EventDelegate.Set(ts.onFinished, ()=>
		{
			// Removes the finished open tween from the container once it completes.
			Destroy(ts);
		});

		callback = _callback;

		if ( _type == 0)
		{
			// 魔者アイコン
			List<string> dir = new List<string>();
			dir.Add(AssetBundlePath.GetUnitPath(_id));

			// Shows the connecting indicator; the end of the load callback removes it on both
			// success and failure.
			SingletonMonoBehaviour<ConnectingManager>.Instance.Draw();

			AssetBundleManager.Instance.LoadAssetBundle(
				dir.ToArray(),
				delegate(bool _isSuccess, string _error) {
					if (_isSuccess == true)
					{
						gameObject.SetActive(true);
						// dir[0] is the unit bundle path built above; its "image_full" asset
						// becomes the icon.
						texIcon.mainTexture = AssetBundleManager.Instance.GetAsset<Texture>(dir[0], "image_full");

						// Trust data is read only after the bundle loads, so if loading fails, or
						// no trust entry or skill is found, the labels and stars keep their
						// earlier contents.
						MasterTrustUnit.Param trustUnit = SingletonMonoBehaviour<MasterDataManager>.Instance.GetUnitTrustData( _id );
						// Ability types 1 and 10 take the reward from the skill table, and 2 and
						// 11 take it from the passive table; any other type leaves the labels
						// unchanged.
						if( trustUnit != null )
						{
							// スキル
							if ( trustUnit.ability_type == 1 || trustUnit.ability_type == 10 )
							{
								MasterSkill.Param skill = SingletonMonoBehaviour<MasterDataManager>.Instance.GetSkill(trustUnit.ability_id);
								if (skill != null)
								{
									lblRewardName.text = skill.name;

									imgRewardIcon.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.skillListAtlas;
									// The sprite name is the icon id padded to two digits, e.g.
									// icon_id 5 gives "05".
									imgRewardIcon.spriteName = skill.icon_id.ToString("D2");
									lblRewardDesc.text = skill.short_desc;

									// 星表示
									for (int i = 0; i < skill.skill_level; i++)
									{
										// Example: skill_level 3 with five stars shows stars 0–2
										// and hides 3–4, then asks the grid to reposition the
										// visible ones.
										stars[i].SetActive(true);
									}

									for (int i = skill.skill_level; i < stars.Count; i++)
									{
										stars[i].SetActive(false);
									}
									starGrid.repositionNow = true;
								}
							}
							// パッシブ
							else if ( trustUnit.ability_type == 2 || trustUnit.ability_type == 11 )
							{
								MasterPassiveAbility.Param passive = SingletonMonoBehaviour<MasterDataManager>.Instance.GetPassiveAbility(trustUnit.ability_id);
								if (passive != null)
								{
									lblRewardName.text = passive.name;

									imgRewardIcon.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.skillListAtlas;
									imgRewardIcon.spriteName = passive.icon_id.ToString("D2");
									lblRewardDesc.text = passive.short_desc;

									// 星表示
									for (int i = 0; i < passive.rarity; i++)
									{
										// Uses the same star logic as skills, with the passive's
										// rarity as the count.
										stars[i].SetActive(true);
									}

									for (int i = passive.rarity; i < stars.Count; i++)
									{
										stars[i].SetActive(false);
									}
									starGrid.repositionNow = true;
								}
							}
						}
					}
					else
					{
						Debug.Log("LoadAssetBundle error : " + _error);
					}

					SingletonMonoBehaviour<ConnectingManager>.Instance.Destroy();
				}
			);
		}
		else
		{
			// アイテムアイコン
			List<string> dir = new List<string>();
			// Accessory ids are padded to three digits, e.g. id 7 gives the path
			// "Images/Accessory/mg_007" and the asset "mg_007".
			dir.Add("Images/Accessory/mg_" + _id.ToString("D3"));

			SingletonMonoBehaviour<ConnectingManager>.Instance.Draw();

			AssetBundleManager.Instance.LoadAssetBundle(
				dir.ToArray(),
				delegate(bool _isSuccess, string _error) {
					if (_isSuccess == true)
					{
						gameObject.SetActive(true);
						texIcon.mainTexture = AssetBundleManager.Instance.GetAsset<Texture>(dir[0], "mg_" + _id.ToString("D3"));

						// From here the accessory branch mirrors the unit branch, reading the
						// ability type and id from the accessory trust table.
						MasterTrustAccessory.Param trustAccessory = SingletonMonoBehaviour<MasterDataManager>.Instance.GetAccessoryTrustData( _id );
						if( trustAccessory != null )
						{
							// スキル
							if ( trustAccessory.ability_type == 1 || trustAccessory.ability_type == 10 )
							{
								MasterSkill.Param skill = SingletonMonoBehaviour<MasterDataManager>.Instance.GetSkill(trustAccessory.ability_id);
								if (skill != null)
								{
									lblRewardName.text = skill.name;

									imgRewardIcon.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.skillListAtlas;
									imgRewardIcon.spriteName = skill.icon_id.ToString("D2");
									lblRewardDesc.text = skill.short_desc;

									// 星表示
									for (int i = 0; i < skill.skill_level; i++)
									{
										stars[i].SetActive(true);
									}

									for (int i = skill.skill_level; i < stars.Count; i++)
									{
										stars[i].SetActive(false);
									}
									starGrid.repositionNow = true;
								}
							}
							// パッシブ
							else if ( trustAccessory.ability_type == 2 || trustAccessory.ability_type == 11 )
							{
								MasterPassiveAbility.Param passive = SingletonMonoBehaviour<MasterDataManager>.Instance.GetPassiveAbility(trustAccessory.ability_id);
								if (passive != null)
								{
									lblRewardName.text = passive.name;

									imgRewardIcon.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.skillListAtlas;
									imgRewardIcon.spriteName = passive.icon_id.ToString("D2");
									lblRewardDesc.text = passive.short_desc;

									// 星表示
									for (int i = 0; i < passive.rarity; i++)
									{
										stars[i].SetActive(true);
									}

									for (int i = passive.rarity; i < stars.Count; i++)
									{
										stars[i].SetActive(false);
									}
									starGrid.repositionNow = true;
								}
							}
						}
					}
					else
					{
						Debug.Log("LoadAssetBundle error : " + _error);
					}

					SingletonMonoBehaviour<ConnectingManager>.Instance.Destroy();
				}
			);
		}
	}

	/// <summary>
	/// とじる
	/// </summary>
	private void End()
	{
		// Shrinks the container to zero height over 0.1 s and deactivates the object only once
		// that tween finishes.
		TweenScale ts = TweenScale.Begin(container, 0.1f, new Vector3(1f, 0f, 1f));

		EventDelegate.Set(ts.onFinished, ()=>
		{
			gameObject.SetActive(false);
		});
	}

	/// <summary>
	/// OKボタン
	/// </summary>
	public void OnOkButton()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("dialog_ok");

		// End only starts the close animation, so the callback runs while the window is still
		// shrinking.
		End();

		if( callback != null )
		{
			callback();
		}
	}
}
