/*
 * Builds one reward treasure box on the battle result screen. Create turns the reward's category
 * and rarity into a box prefab name, fills in the item icon or unit picture and the rarity stars,
 * and creates the box under animBox with its Animator paused. Events added to the box's animation
 * clips call a BtlResultDropBoxAnimation on the box: it shows the reward halfway through and
 * destroys the box at the end. Open or OpenStart must follow Create, and OnClick later opens a
 * detail popup, ignoring taps until that popup reports it has closed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BtlResultDropBox : MonoBehaviour {

    /// <summary>
    /// {0} is the category letter (i or m) and {1} the two-digit rarity, so an item of rarity 3
    /// gives tbox_i_03Prefab.
    /// </summary>
    public static string BaseBoxName = "tbox_{0}_{1}Prefab"; 

    public GameObject dropBox;
    public Animator animDropBox;
    public GameObject infoGroup;
    public UISprite imgItem;
    public UITexture texUnit;
    public GameObject imgRecipe;
    public UILabel lblCount;
    public GameObject itemInfoGrouop;
    public GameObject[] rareStars;
    public UIGrid rareGrid;
    public GameObject unitInfoGrouop;
    public GameObject[] unitRareStars;
    public UIGrid unitRareGrid;
    public GameObject typeGroup;
    public UISprite imgType;
    public Animator animBox;
    public TweenAlpha taImgLight;
    public UIAtlas atlasSkill;
    public UIAtlas atlasOther;

    public UIDragScrollView dragScrollView;
    public BoxCollider myCollider;

    /// <summary>
    /// Set in Create to itemInfoGrouop, or to unitInfoGrouop for units; shown only when the
    /// reward's rarity is above zero.
    /// </summary>
    public GameObject viewInfoGroup;

    private int itemType;
    private int itemId;
    private int itemCount;

    /// <summary>
    /// Built in Create only for accessory rewards and handed to the accessory info view in OnClick.
    /// </summary>
    public AccessoryData rewordAcce;
    public BattleResultSceneState sceneState;
    /// <summary>
    /// True while a popup opened by OnClick is showing; that popup's close callback clears it.
    /// </summary>
    private bool isOnDialog = false;

    // Use this for initialization
    void Start ()
	{
    }
	
	// Update is called once per frame
	void Update ()
	{
	}

	/// <summary>
	/// Must run before Open, OpenStart or OnClick, because it sets the Animator and the values they
	/// use. It also links the drag script to the given scroll view, so dragging on the box scrolls
	/// the list.
	/// </summary>
	public void Create(int item_type, int item_id, int item_count, UIScrollView _scrollView)
	{
        Debug.Log("item_type : " + item_type + "item_id : " + item_id);
        itemType = item_type;
        itemId = item_id;
        itemCount = item_count;
        dragScrollView.scrollView = _scrollView;
        RewardItemData dat = new RewardItemData();
        dat.Set(item_type, item_id, item_count);

        string categoryName = "i";
        string rareTextName = "01";
        // Clamped to 1..5 only to choose the box prefab; the stars below use the unclamped
        // dat.rare. For example, rare 0 gives 01 and rare 7 gives 05.
        int rareValue = dat.rare;
        if (rareValue <= 0)
        {
            rareValue = 1;
        }
        if (rareValue > 5)
        {
            rareValue = 5;
        }
        rareTextName = rareValue.ToString().PadLeft(2, '0');
        viewInfoGroup = itemInfoGrouop;
        // Each category sets the icon source and the box letter; only units use the full texture
        // and the element badge, and only units switch to unitInfoGrouop.
        switch (dat.category_type)
		{
			case RewardItemData.ItemCategoryType.Unit:
                texUnit.mainTexture = AssetBundleManager.Instance.GetAsset<Texture>(AssetBundlePath.GetUnitPath(dat.item_id), "image_full");
                categoryName = "m";
                typeGroup.SetActive(true);
                imgType.spriteName = "element_" + dat.elements.ToString();
                viewInfoGroup = unitInfoGrouop;
                imgRecipe.SetActive(false);
                break;
			case RewardItemData.ItemCategoryType.Acce:
                rewordAcce = new AccessoryData();
                rewordAcce.CreateAcceData(dat.item_id, 1, new List<int>(), 0, 0f);
                imgItem.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.acceListAtlas;
                imgItem.spriteName = dat.file_name;
                categoryName = "m";
                imgRecipe.SetActive(false);
                break;
			case RewardItemData.ItemCategoryType.Item:
                if (dat.item_type == (int)ItemData.BaseType.SKILL_ACTIVE || dat.item_type == (int)ItemData.BaseType.SKILL_PASSIVE)
                {
                    imgItem.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.skillListAtlas;
                    categoryName = "m";
                }
                else
                {
                    imgItem.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.itemListAtlas;
                    categoryName = "i";
                }
                imgItem.spriteName = dat.file_name;
				imgRecipe.SetActive(false);
                break;
			case RewardItemData.ItemCategoryType.Other:
				imgItem.atlas = atlasOther;
				imgItem.spriteName = dat.file_name;
                categoryName = "i";
                // For CONTINUE_PIECE rewards the item id sets the box rarity: ids 1 and 3 give 05,
                // id 2 gives 03, and other ids keep the clamped value. This changes only the
                // prefab name, not the stars.
                if(dat.item_type == (int)UserMission.RewardType.CONTINUE_PIECE)
                {
                    switch (dat.item_id)
                    {
                        case 1:
                        case 3:
                            rareValue = 5;
                            rareTextName = rareValue.ToString().PadLeft(2, '0');
                            break;
                        case 2:
                            rareValue = 3;
                            rareTextName = rareValue.ToString().PadLeft(2, '0');
                            break;
                    }
                }
                imgRecipe.SetActive(false);
                break;
			case RewardItemData.ItemCategoryType.Recipe:
                imgRecipe.SetActive(true);
                // The recipe's target type picks the atlas; the recipe mark stays on for accessory
                // and plain item recipes and is turned off for skill recipes.
                MasterPreparationRecipe.Param rcpData = SingletonMonoBehaviour<MasterDataManager>.Instance.GetPreparationRecipe(dat.item_id);
                if (rcpData.item_type == (int)ItemData.BaseType.ACCESSORY)
                {
                    imgItem.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.acceListAtlas;
                    imgItem.spriteName = dat.file_name;
                    imgRecipe.SetActive(true);
                }
                else if (rcpData.item_type == (int)ItemData.BaseType.SKILL_ACTIVE || rcpData.item_type == (int)ItemData.BaseType.SKILL_PASSIVE)
                {
                    imgItem.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.skillListAtlas;
                    imgItem.spriteName = dat.file_name;
                    imgRecipe.SetActive(false);
                }
                else
                {
                    imgItem.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.itemListAtlas;
                    imgItem.spriteName = dat.file_name;
                    imgRecipe.SetActive(true);
                }
                break;
		}

		this.gameObject.SetActive(true);
        string boxName = string.Format(BaseBoxName, categoryName, rareTextName);
        Debug.Log("<color=lime> " + boxName + "</color>");
        var boxPrefab = AssetBundleManager.Instance.GetAsset<GameObject>(AssetBundlePath.TreasureBox, boxName);
        dropBox = GameObject.Instantiate(boxPrefab, Vector3.zero, Quaternion.identity) as GameObject;
        dropBox.transform.SetParent(animBox.transform);
        dropBox.transform.localPosition = new Vector3(0f, -32f, -80f);
        dropBox.transform.localScale = new Vector3(100f, 100f, 100f);
        dropBox.transform.eulerAngles = new Vector3(0f, 200f, 0f);
        // A GameObject's layer does not pass to its children, so the loop below copies layer 20 to
        // every descendant and the whole box shares one layer.
        dropBox.layer = 20;

        List<MeshRenderer> childMeshes = new List<MeshRenderer>();
        var allChild = GetAllChild(dropBox);
        Debug.Log("childs.Count " + allChild.Count);
        foreach (var child in allChild)
        {
            child.layer = dropBox.layer;
        }

        // Unity sends animation events to components on the Animator's own GameObject, so this
        // component has to sit on dropBox for OnOpenMiddle and OnOpenEnd to reach it.
        BtlResultDropBoxAnimation boxAnimation = dropBox.AddComponent<BtlResultDropBoxAnimation>();

        boxAnimation.middleCallback = () => {
            taImgLight.enabled = true;
            imgItem.gameObject.SetActive(true);
            texUnit.gameObject.SetActive(true);
        };

        // The box is destroyed at the end of the clip; the reward visuals belong to this object
        // and stay on screen.
        boxAnimation.endCallback = () => {
            infoGroup.SetActive(true);
            Destroy(dropBox);
        };


        animDropBox = dropBox.GetComponent<Animator>();

        if (animDropBox != null)
        {
            // Adds one event at half of each clip's length and one at its full length, so a 2 s
            // clip fires at 1 s and 2 s.
            foreach (var clip in animDropBox.runtimeAnimatorController.animationClips)
            {
                AnimationEvent animEvent = new AnimationEvent();
                animEvent.functionName = "OnOpenMiddle";
                animEvent.time = clip.length / 2f;
                clip.AddEvent(animEvent);
                animEvent = new AnimationEvent();
                animEvent.functionName = "OnOpenEnd";
                animEvent.time = clip.length;
                clip.AddEvent(animEvent);
            }
        }


        // Keeps the box closed until Open or OpenStart enables the Animator.
        animDropBox.enabled = false;
        lblCount.text = "x" + item_count.ToString();
        // The first dat.rare stars are lit and the rest hidden; a rarity of 0 or less hides the
        // whole info group instead.
        if (dat.rare > 0)
        {
            for (int i = 0; i < dat.rare; i++)
            {
                rareStars[i].SetActive(true);
            }
            for (int i = dat.rare; i < rareStars.Length; i++)
            {
                rareStars[i].SetActive(false);
            }
            rareGrid.repositionNow = true;
            if (dat.category_type == RewardItemData.ItemCategoryType.Unit)
            {
                MasterUnit.Param paramData = SingletonMonoBehaviour<MasterDataManager>.Instance.GetUnit(dat.item_id);
                // For units, the length of the star row comes from the rarity of the third entry
                // in the unit's group list. Earlier slots show a filled star for each owned rarity
                // and an empty one for the rest, so rare 3 with length 5 shows three filled and
                // two empty.
                List<MasterUnit.Param> listParamData = SingletonMonoBehaviour<MasterDataManager>.Instance.GetUnitWithGroupId(paramData.group_id);

                int max_rarity = listParamData[2].rarity;
                for (int i = 0; i < max_rarity; i++)
                {
                    unitRareStars[i].SetActive(true);
                    if (i < dat.rare)
                    {
                        unitRareStars[i].GetComponent<UISprite>().spriteName = "chr_rarity_star";
                    }
                    else
                    {
                        unitRareStars[i].GetComponent<UISprite>().spriteName = "chr_rarity_star_back";
                    }
                }
                for (int i = max_rarity; i < unitRareStars.Length; i++)
                {
                    unitRareStars[i].SetActive(false);
                }
                unitRareGrid.repositionNow = true;
            }
            viewInfoGroup.SetActive(true);
        }
        else
        {
            viewInfoGroup.SetActive(false);
        }
    }

	/// <summary>
	/// Starts the opening animation with the two box sounds; OpenStart starts it silently.
	/// </summary>
	public void Open()
	{
		animDropBox.enabled = true;
        SingletonMonoBehaviour<SoundManager>.Instance.PlayBtlSe("metal06_04");
        SingletonMonoBehaviour<SoundManager>.Instance.PlayBtlSe("metal06_03");
	}

    public void OpenStart()
    {
        animDropBox.enabled = true;
    }

    /// <summary>
    /// Returns every descendant of obj in depth-first order, without obj itself.
    /// </summary>
    private List<GameObject> GetAllChild(GameObject obj)
    {
        List<GameObject> allChildren = new List<GameObject>();
        GetChildren(obj, ref allChildren);
        return allChildren;
    }

    private void GetChildren(GameObject obj, ref List<GameObject> allChildren)
    {
        // GetComponentInChildren returns obj's own Transform, and enumerating a Transform yields
        // its direct children, so each call handles one level and recurses into each child.
        Transform children = obj.GetComponentInChildren<Transform>();
        if (children.childCount == 0)
        {
            return;
        }

        foreach (Transform childPose in children)
        {
            allChildren.Add(childPose.gameObject);
            GetChildren(childPose.gameObject, ref allChildren);
        }
    }

    public void SetCollider(bool _isEnable = true)
    {
        myCollider.enabled = _isEnable;
    }

    public void OnClick()
    {
        Debug.Log("OnClick");
        if (isOnDialog)
        {
            return;
        }
        isOnDialog = true;
        Debug.Log("itemType " + (UserMission.RewardType)itemType);
        // Accessory rewards open the accessory view with the data built in Create; every other
        // type opens the library popup by type and id, also passing the count.
        if (itemType == (int)UserMission.RewardType.ACCESSORY)
        {
            if (sceneState != null)
            {
                sceneState.OpenAcceInfo(rewordAcce, () =>
                {
                    isOnDialog = false;
                });
            }
        }
        else
        {
            DialogManager.Instance.OpenLibraryPopup(itemType, itemId, () =>
            {
                isOnDialog = false;
            }, itemCount);
        }
    }
}
