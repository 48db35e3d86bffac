/*
 * Builds the list of owned abilities under a grid and decides what a tap on each one does. Set
 * must be called first: it fetches the data manager, fills the list and shows the window. When an
 * equip slot is chosen (equipAbilityIndex above -1), abilities the selected unit already carries
 * are left out, and a tap opens the skill change window. That window's OK callback equips the
 * ability, fires selectCallback and destroys this window. The isBtn flag blocks repeat taps until
 * the change window closes or the back button ends this window.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class AbilityListWindow : MonoBehaviour
{
    public GameObject listItemOrigin;
    public UIGrid grid;
    public UILabel lblCnt;

    public UnitSkillChangeWindow skillChangeWindow;

    /// <summary>
    /// Stays null until Set runs, so CreateList and the tap handlers depend on Set being called
    /// first.
    /// </summary>
    GameDataManager gdm;

    System.Action<AbilityData> callback;

    public System.Action backBtnCallback;

    /// <summary>魔者へ装着後処理</summary>
	public Action selectCallback;

    // 連続ボタンアクション防止
    private bool isBtn = false;

	// Use this for initialization
	void Awake()
    {

    }

	void Start ()
	{
	    
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

    public void Set()
    {
        this.gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
        this.CreateList();

        this.gameObject.SetActive(true);
    }

	private void CreateList()
	{
	    List<AbilityData> list = this.gdm.abilityBox.abilities;

		// 装着用のアビリティIDを調べて、候補を消す
		// 今のところリストは全て外して、装着させる感じなので放置

		if(this.gdm.equipAbilityIndex > -1)
		{
			// Both this handler and the one below are chosen once and then passed to every list
			// item created in the loop.
			this.callback = ListItemEquipCallback;
		}
		else
		{
			this.callback = ListItemCallback;
		}

        foreach (AbilityData abilityData in list)
        {
			if(this.gdm.equipAbilityIndex > -1)
			{
				// 既にセット済みのアビリティは出さない
				bool allow = true;
				// Hides an ability when its uniqueId matches any id that is already equipped on
				// the selected unit.
				foreach(int equipAbilityUniqueId in this.gdm.SelectUnit.equipAbilityUniqueIds)
				{
					if(equipAbilityUniqueId == abilityData.uniqueId)
					{
						allow = false;
						continue;
					}
				}
				if(!allow)
				{
					continue;
				}	
			}

			GameObject item = GameObject.Instantiate(listItemOrigin, Vector3.zero, Quaternion.identity) as GameObject;
            item.transform.SetParent(this.grid.transform);
            item.transform.localScale = Vector3.one;
			UnitSkillListItem unitSkillListItem = item.GetComponent<UnitSkillListItem>();
			unitSkillListItem.Set(abilityData, this.callback);

            item.SetActive(true);
        }

		// Asks the grid to lay out the items that were just parented to it.
		this.grid.repositionNow = true;

        // The count comes from the whole ability box, so it includes any abilities hidden by the
        // equip filter.
        this.lblCnt.text = list.Count + "/999";
    }

	/// <summary>魔具管理用</summary>
	private void ListItemCallback(AbilityData _data)
	{
	}

	/// <summary>魔具装着用</summary>
	private void ListItemEquipCallback(AbilityData _data)
	{
		if (this.isBtn) {
			return;
		}
		// In equip mode this is cleared only by the change window's closeCallback, so further taps
		// are ignored while that window is open.
		this.isBtn = true;

		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE ("button_nomal");

		/// クリックして、アクションを見る窓
		/// 外せるかの判定とかとかも見せないといけないのかも
		/// 
		this.skillChangeWindow.Set(this.gdm.SelectUnit, _data);

		this.skillChangeWindow.okCallback = () => {
			
			// 重複チェック

			// 他で装着済みのアビリティ
			if(_data.equipUnitUniqueId != 0)
			{
				// Asks for confirmation before moving the ability. Cancelling re-enables only the
				// change window's buttons, and this window's isBtn stays set until that window
				// closes.
				SingletonMonoBehaviour<DialogManager>.Instance.Open("この魔具は、\n他の魔者が装備しています。\n付け替えますか?", () => 
					{
						// 内部的には外し処理が走っている
						this.gdm.SelectUnit.EquipAbility(_data);

						if(this.selectCallback != null)
						{
							this.selectCallback();
						}

						Destroy(this.gameObject);

					},
					() => 
					{
						this.skillChangeWindow.isBtn = false;
					});
				return;
			}

			// 外し
			this.gdm.SelectUnit.EquipAbility(_data);

			if(this.selectCallback != null)
			{
				this.selectCallback();
			}

			Destroy(this.gameObject);
		};

		this.skillChangeWindow.closeCallback = () => 
		{
			this.isBtn = false;
		};

	}

    public void OnBackButton()
    {
		if (this.isBtn) {
			return;
		}
		this.isBtn = true;

		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE ("button_back");

        if (this.backBtnCallback != null)
        {
            this.backBtnCallback();
        }
        // The window removes itself after the callback runs, so the callback must not rely on this
        // object.
        Destroy(this.gameObject);
    }
}
