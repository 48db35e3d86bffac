/*
 * Runs the craft-count dialog for one recipe. Set opens it with a scale tween, lists up to seven
 * material rows, and computes how many crafts the owned materials allow. The slider and the left
 * and right buttons move createCnt between 1 and that maximum, and each change reprices the craft
 * against the user's gold and enables or dims the craft button. OnAlchemy passes the recipe and
 * count to the callback given to Set, and OnCancel runs callbackCancel. Both then close the
 * dialog, and isBtn blocks a second press until the close tween finishes or Show runs again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class AlchemyResultWindow : MonoBehaviour {

	public GameObject dialogObj ;

	public UILabel lblItemName;
	public UILabel lblDescription ;	 

	public UIGrid grid ;
	public GameObject resultItem ;

	public UILabel lblCreateCnt;
	public UILabel lblMinCreateCnt;
	public UILabel lblMaxCreateCnt;

	public UILabel lblNeedMoney;

	public UISlider slider ; 

	public BoxCollider colSlider;
	public BoxCollider colThumb ;


	public GameObject addLeftButton ;
	public GameObject addRightButton ;
	public GameObject alchemyButton ;

    public System.Action callbackCancel = null;

	/// <summary>
	/// Receives the recipe and the chosen count from OnAlchemy; it is replaced on every Set.
	/// </summary>
	private Action<AlchemyItemData , int> callback;
	public System.Action inCallback ;

	private AlchemyItemData selectRecipe ;

	private int selectRecipeId;
	private int selectRecipeItemId;
	private int selectRecipeItemType;
	private int selectRecipeNeedMoney;
	/// <summary>
	/// Largest craft count the owned materials allow; -1 marks "no material seen yet" while
	/// InitRecipeMaterialInfo takes the minimum. It is also the slider's full-scale value.
	/// </summary>
	private int maxCreateCnt = -1;
	/// <summary>
	/// True for 0.1 s after an arrow press, so UpDateSlider returns without recomputing createCnt
	/// from the slider value the button just set.
	/// </summary>
	private bool isArrowBtn ;

	/// <summary>
	/// True only when at least one craft is covered by both materials and gold; it gates the
	/// slider, the arrows and the craft button.
	/// </summary>
	private bool isCreateOk ;
	private int createCnt ;

	private const int CreateValue = 1 ;

	private GameDataManager gdm;
	/// <summary>
	/// Blocks repeat presses of OnAlchemy and OnCancel while the dialog closes.
	/// </summary>
	private bool isBtn ;

	void Start () {
	
	}
	
	void Update () {
	
	}

	/// <summary>
	/// Only the UIButton component and the sprite alpha are toggled, so the button stays visible
	/// when disabled.
	/// </summary>
	private void SetAlchemyButton(bool _isCreate){
		if(_isCreate){
			alchemyButton.GetComponent<UISprite> ().alpha	= 1f;
			alchemyButton.GetComponent<UIButton> ().enabled = true;
		}
		else { 
			alchemyButton.GetComponent<UISprite> ().alpha	= 0.5f;
			alchemyButton.GetComponent<UIButton> ().enabled = false;

		}


	}

	private void SetAddButton(bool _isCreate){
		if( _isCreate){
			addLeftButton.GetComponent<UISprite> ().alpha = 1f;
			addLeftButton.GetComponent<UIButton> ().enabled = true;
			addRightButton.GetComponent<UISprite> ().alpha = 1f;
			addRightButton.GetComponent<UIButton> ().enabled = true;
		} else {
			addLeftButton.GetComponent<UISprite> ().alpha = 0.5f;
			addLeftButton.GetComponent<UIButton> ().enabled = false;
			addRightButton.GetComponent<UISprite> ().alpha = 0.5f;
			addRightButton.GetComponent<UIButton> ().enabled = false;
		}

	}

	public void Set(AlchemyItemData _data, Action<AlchemyItemData , int> _callback){
		
		gdm = SingletonMonoBehaviour<GameDataManager>.Instance;

		// Show runs first, but its tween-finish callback runs later and reads createCnt and
		// maxCreateCnt, which UpDateNeedItems fills below in this same call.
		Show();
		selectRecipe = _data;
		callback  = _callback;
		
		// A recipe id of 0 is replaced by 1 before the material lookup.
		selectRecipeId = _data.id == 0 ? 1 : _data.id;
		selectRecipeItemId = _data.item_id;
		selectRecipeItemType = _data.item_type;
		selectRecipeNeedMoney = _data.need_money;

		UpDateNeedItems();

		lblItemName.text = _data.name;

	}


	public void UpDateNeedItems(){
		// Rows are deactivated at once because Destroy takes effect only at the end of the frame,
		// and the grid would otherwise still lay out the old rows.
		foreach(Transform child in grid.transform){
			child.gameObject.SetActive(false);
			Destroy(child.gameObject);
		}

		List<MasterPreparationRecipeItem.Param> materialList = SingletonMonoBehaviour<MasterDataManager> .Instance.GetRecipeItems( selectRecipeId);
		int idx = 0;
		foreach(MasterPreparationRecipeItem.Param _data in materialList){

			// idx counts the rows already added, so rows 0 to 6 pass and the eighth material stops
			// the loop, leaving at most seven rows.
			if(idx > 6)
			{
				break;
			}

			idx ++;
			GameObject obj = Instantiate( resultItem, Vector3.zero, Quaternion.identity) as GameObject;
			obj.transform.SetParent(grid.transform);
			obj.transform.localScale = Vector3.one;

			obj.SetActive(true); 
			AlchemyResultItem item = obj.GetComponent<AlchemyResultItem>();
			item.Set(_data);


		}

		// Asks the UIGrid to lay out the new children on its next update.
		grid.repositionNow = true; 


		InitRecipeMaterialInfo();
	}


	/// <summary>
	/// Resets the count to 1, then sets maxCreateCnt to the smallest owned/needed quotient over all
	/// recipe materials and enables the controls from that and the gold check.
	/// </summary>
	private void InitRecipeMaterialInfo(){
		maxCreateCnt = -1;
		isCreateOk = false;

		slider.value = 0f; 

		createCnt = 1;
		lblCreateCnt.text = createCnt.ToString();


		List<int> needCntList = new List<int>();
		List<int> hasCntList = new List<int>();


		// The list is read again rather than taken from the rows, so the limit covers every
		// material, including any past the seventh row.
		List<MasterPreparationRecipeItem.Param> materialList = SingletonMonoBehaviour<MasterDataManager> .Instance.GetRecipeItems( selectRecipeId);


		foreach(MasterPreparationRecipeItem.Param _data in materialList){
			needCntList.Add(_data.count);

		}
			
		foreach(MasterPreparationRecipeItem.Param _data in materialList){
			ItemData hasItem = null;

			if(_data.material_item_type == 0)
			{
				hasItem = SingletonMonoBehaviour<GameDataManager>.Instance.itemBox.GetPreparationItem(_data.material_item_id);

			}
			else{
				hasItem = SingletonMonoBehaviour<GameDataManager>.Instance.itemBox.GetBattleItemData(_data.material_item_id);

			}

			if(hasItem != null)
			{
				hasCntList.Add(hasItem.count);
			}
			else{
				hasCntList.Add(0);
			}
		}

		// Integer division per material, keeping the minimum: need 2 with 5 owned gives 2, and
		// need 3 with 4 owned gives 1, so maxCreateCnt is 1. Each needed count is a divisor and
		// must be non-zero. An empty list leaves maxCreateCnt at -1 and isCreateOk false.
		int tmpIdx = 0;
		foreach(int _need in needCntList)
		{
			int tmp = hasCntList[tmpIdx] / _need;

			if(maxCreateCnt == -1)
			{
				maxCreateCnt = tmp;
			}
			if(maxCreateCnt > tmp)
			{
				maxCreateCnt = tmp;
			}

			tmpIdx ++;
		} 

		isCreateOk = (maxCreateCnt > 0);


		colSlider.enabled = isCreateOk;
		colThumb.enabled = isCreateOk;

		slider.gameObject.GetComponent<UIWidget>().alpha = isCreateOk ? 1f : 0.5f;

		lblMinCreateCnt.text = "1";
		lblMaxCreateCnt.text = maxCreateCnt.ToString();

		// createCnt is 1 here, so this is the cost of a single craft.
		int addMoney = selectRecipeNeedMoney * createCnt;
		lblNeedMoney.text =  addMoney.ToString() + " SZ";

		lblDescription.text = "素材とスカイゼニーを使用して錬金しますか?";
		lblDescription.color = Color.white;


		if(!isCreateOk)
		{
			lblMinCreateCnt.text = "0";
			lblDescription.text = "素材が足りないため錬金できません";
			lblDescription.color = Color.red;
		}

		// If gold falls short, the text changes only when materials were sufficient, so the
		// material message takes priority, but the controls are disabled in both cases.
		if(addMoney > gdm.user.data.gold)
		{
			if(isCreateOk)
			{
				lblDescription.text = "スカイゼニーが足りないため錬金できません";
				lblDescription.color = Color.red;
			}

			isCreateOk = false;

			colSlider.enabled = isCreateOk;
			colThumb.enabled = isCreateOk;

			slider.gameObject.GetComponent<UIWidget>().alpha = isCreateOk ? 1f : 0.5f;
		}


		SetAlchemyButton(isCreateOk);
		SetAddButton(isCreateOk);

	}


	/// <summary>
	/// Maps the slider position to a count by truncation and raises it to at least 1: with max 5, a
	/// value of 0.5 gives (int)2.5 = 2, and a value of 0.1 gives 0, which becomes 1.
	/// </summary>
	public void UpDateSlider(){

		if(!isCreateOk)
		{
			slider.value = 0f;
			return;
		}

		if(isArrowBtn)
		{
			return;
		}

		createCnt = (int)(maxCreateCnt * slider.value);

		if(createCnt <= 1)
		{
			createCnt = 1;
			
		}

		lblCreateCnt.text = createCnt.ToString(); 


		int addMoney = selectRecipeNeedMoney * createCnt;
		lblNeedMoney.text =  addMoney.ToString() + " SZ";

		// Only the craft button follows the gold check here; the slider and arrows stay active, so
		// a smaller, affordable count can still be chosen.
		if(addMoney > gdm.user.data.gold)
		{
			SetAlchemyButton(false);

			lblDescription.text = "スカイゼニーが足りないため錬金できません";
			lblDescription.color = Color.red;
		}
		else{
			SetAlchemyButton(true);

			lblDescription.text = "素材とスカイゼニーを使用して錬金しますか?";
			lblDescription.color = Color.white;
		}
	}


	/// <summary>
	/// Activates the panel and grows the dialog from zero height to full size over 0.1 s.
	/// </summary>
	private void Show(){
		gameObject.SetActive(true);

		dialogObj.transform.localScale = new Vector3(1f, 0f, 1f);

		TweenScale ts = TweenScale.Begin(dialogObj, 0.1f, Vector3.one);

		EventDelegate.Set(ts.onFinished, () => {
			isBtn = false;
			grid.repositionNow = true;
			// Places the thumb to match the current count once the dialog is open, e.g. count 1 of
			// max 4 gives 0.25.
			slider.value = (float)createCnt / (float)maxCreateCnt; 
			if(inCallback != null)
			{
				inCallback();
			}
			Destroy(ts);
		});

		isBtn = false;
	} 



	public void Close(){
		End();	 
	}


	/// <summary>
	/// Shrinks the dialog to zero height and deactivates the whole object when the tween finishes;
	/// isBtn is cleared there, so the buttons work on the next open.
	/// </summary>
	private void End(){
		TweenScale ts = TweenScale.Begin(dialogObj, 0.1f, new Vector3(1f, 0f, 1f));

		EventDelegate.Set(ts.onFinished, () => {
			
			gameObject.SetActive(false); 
			isBtn = false;
		});
	}

	/// <summary>
	/// Steps the count down by CreateValue, not below 1, moves the slider to match and reprices the
	/// craft; the click sound plays even when crafting is disabled.
	/// </summary>
	public void OnLeftButton(){
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
		 
		if(!isCreateOk)
		{
			return;
		}

		// Set before slider.value changes, so the slider path keeps this exact stepped count;
		// IE_WaitArrowBtn clears it after 0.1 s.
		isArrowBtn = true; 

		createCnt -= CreateValue;

		if(createCnt <= 1){
			createCnt = 1;
		}  

		slider.value = (float)createCnt / (float)maxCreateCnt;

		lblCreateCnt.text = createCnt.ToString(); 

		int addMoney = selectRecipeNeedMoney * createCnt;
		lblNeedMoney.text =  addMoney.ToString() + " SZ";

		if(addMoney > gdm.user.data.gold)
		{
			SetAlchemyButton(false);
			lblDescription.text = "スカイゼニーが足りないため錬金できません";
			lblDescription.color = Color.red;
		}
		else{
			SetAlchemyButton(true); 

			lblDescription.text = "素材とスカイゼニーを使用して錬金しますか?";
			lblDescription.color = Color.white;
		}

		StartCoroutine( IE_WaitArrowBtn());
	}

	public void OnRightButton(){
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");

		if(!isCreateOk)
		{
			return;
		}

		isArrowBtn = true;

		createCnt += CreateValue;

		// Clamped to maxCreateCnt, e.g. count 4 with max 4 stays 4.
		if(createCnt >= maxCreateCnt){
			createCnt = maxCreateCnt;
		}  

		slider.value = (float)createCnt / (float)maxCreateCnt;

		lblCreateCnt.text = createCnt.ToString(); 

		int addMoney = selectRecipeNeedMoney * createCnt;

		lblNeedMoney.text =  addMoney.ToString() + " SZ";


		if(addMoney > gdm.user.data.gold)
		{
			SetAlchemyButton(false);
			lblDescription.text = "スカイゼニーが足りないため錬金できません";
			lblDescription.color = Color.red;
		}
		else{
			SetAlchemyButton(true);

			lblDescription.text = "素材とスカイゼニーを使用して錬金しますか?";
			lblDescription.color = Color.white;
		}

		StartCoroutine( IE_WaitArrowBtn());

	}

	private IEnumerator IE_WaitArrowBtn(){
		yield return new WaitForSeconds(0.1f);
		isArrowBtn = false ; 
	}

	/// <summary>
	/// Hands the selected recipe and count to the callback once, then closes the dialog.
	/// </summary>
	public void OnAlchemy(){
		if(isBtn)
		{
			return;
		}
		isBtn = true;

		if(callback != null)
		{
			callback(selectRecipe , createCnt); 
		} 

		End();
	}
    /// <summary>
    /// Plays the cancel sound, runs callbackCancel once and closes the dialog; isBtn stops repeat
    /// presses during the close tween.
    /// </summary>
    public void OnCancel()
    {
        if (isBtn)
        {
            return;
        }

        isBtn = true;
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("dialog_ng");

        if (callbackCancel != null)
        {
            callbackCancel();
        }

        End();

    }
}
