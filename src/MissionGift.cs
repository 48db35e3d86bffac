/*
 * Three view components draw a mission reward icon, each filled through its Set method by the list
 * cell and both mission dialogs. MissionGiftItem picks a sprite atlas from the reward's category
 * or type and lights as many stars as the item rarity. MissionGiftOther chooses between two fixed
 * sprites by reward id. MissionGiftUnit draws a unit sprite and element, showing one star slot per
 * step of the group's rarity, with filled stars up to the reward's own rarity.
 */
using System.Collections.Generic;
using UnityEngine;

public class MissionGiftItem : MonoBehaviour
{
    public UISprite imgIcon;
    public GameObject imgRecipe;
    public UIGrid starGrid;
    public List<GameObject> stars = new List<GameObject>();

    void Start()
    {
    }

    void Update()
    {
        
    }

    public void Set(UserMission.Param param)
    {
        // アイコン画像の設定
        if (param.reward_category_type == UserMission.RewardCategoryType.Recipe)
        {
            // Recipe rewards pick their atlas from the recipe master record's item_type, not from
            // the mission's reward_type_id.
            var rewardData = SingletonMonoBehaviour<MasterDataManager>.Instance.GetPreparationRecipe(param.reward_item_id);
            // item_type 2 uses acceListAtlas, 10 or 11 uses skillListAtlas, and any other value
            // uses itemListAtlas; the non-recipe branch below applies the same 10/11 rule to
            // reward_type_id.
            if(rewardData.item_type == 2)
            {
                this.imgIcon.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.acceListAtlas;
            }
            else if(rewardData.item_type == 10 || rewardData.item_type == 11)
            {
                this.imgIcon.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.skillListAtlas;
            }
            else
            {
                this.imgIcon.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.itemListAtlas;
            }

            this.imgIcon.spriteName = param.fileName;
            // The recipe marker is shown only for recipe rewards and hidden in the other branch.
            this.imgRecipe.SetActive(true);
        }
        else
        {
            if(param.reward_category_type == UserMission.RewardCategoryType.Acce)
            {
                this.imgIcon.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.acceListAtlas;
            }
            else if(param.reward_type_id == 10 || param.reward_type_id == 11)
            {
                this.imgIcon.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.skillListAtlas;
            }
            else
            {
                this.imgIcon.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.itemListAtlas;
            }
            this.imgIcon.spriteName = param.fileName;
            this.imgRecipe.SetActive(false);
        }

        // 星の表示
        for (int i = 0; i < param.itemRare; i++)
        {
            var star = stars[i];
            star.SetActive(true);
        }
        for (int i = param.itemRare; i < stars.Count; i++)
        {
            var star = stars[i];
            star.SetActive(false);
        }
        // Flags the grid to lay out its children again after their active state changed.
        starGrid.repositionNow = true;
    }
}

public class MissionGiftOther : MonoBehaviour
{
    public UISprite imgItem;

    void Start()
    {

    }

    void Update()
    {

    }

    public void Set(UserMission.Param param)
    {
        // Reward id 2 shows the "zeny" sprite; every other id shows "gold".
        if (param.reward_item_id == 2)
        {
            this.imgItem.spriteName = "zeny";
        }
        else
        {
            this.imgItem.spriteName = "gold";
        }
    }
}

public class MissionGiftUnit : MonoBehaviour
{
    public UISprite imgElement;
    public UIGrid starGrid;
    public UISprite imgIcon;
    public List<GameObject> stars = new List<GameObject>();

    void Start()
    {

    }

    void Update()
    {

    }

    public void Set(UserMission.Param param)
    {
        // id //
        this.imgIcon.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.unitListAtlas;
        // Unit sprites are looked up by the unit id written as a decimal string.
        this.imgIcon.spriteName = param.reward_item_id.ToString();

        // 元素 //
        this.imgElement.spriteName = "element_" + param.itemElements;

        // 星 //
        MasterUnit.Param unitData = SingletonMonoBehaviour<MasterDataManager>.Instance.GetUnit(param.reward_item_id);
        // The number of star slots comes from the third entry of the unit's group list, so the
        // group must hold at least three units.
        List<MasterUnit.Param> listData = SingletonMonoBehaviour<MasterDataManager>.Instance.GetUnitWithGroupId(unitData.group_id);
        int rarity = listData[2].rarity;

        // Slots below rarity are shown; the first itemRare use the filled sprite and the rest the
        // back sprite, e.g. rarity 5 with itemRare 3 gives three filled and two empty slots.
        for (int i = 0; i < rarity; i++)
        {
            GameObject star = stars[i];
            star.SetActive(true);
            var starSprite = star.GetComponent<UISprite>();
            if (i < param.itemRare)
            {
                starSprite.spriteName = "chr_rarity_star";
            }
            else
            {
                starSprite.spriteName = "chr_rarity_star_back";
            }
        }
        // Slots past the group rarity are hidden, so stars.Count must be at least that rarity.
        for (int i = rarity; i < stars.Count; i++)
        {
            GameObject star = stars[i];
            star.SetActive(false);
        }
        starGrid.repositionNow = true;
    }
}
