/*
 * Runs the game's scripted tutorial from a single persistent object: tutorial text rows are
 * grouped by progress id, and a step handler is chosen by progress whose Processing method is then
 * called every frame from Update. Helpers lift scene objects onto the tutorial UI root, recording
 * each one's parent, layer and local position so it can be put back or destroyed later, and they
 * drive the mask, dialog, arrow and touch marker. GoToNextTutorial loads master data, replays the
 * local effects of several earlier steps the saved progress has passed, injects tutorial-only
 * master rows and battle setup, and then loads the scene for the current progress. Registration
 * starts from the naming window: a validated nickname triggers user registration, then player
 * info, then device-token registration, and finally loads the Load scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// Singleton MonoBehaviour holding the tutorial's UI references and per-step state; Awake keeps
/// only the instance that SingletonMonoBehaviour reports and destroys any duplicate.
/// </summary>
public class TutorialManager : SingletonMonoBehaviour<TutorialManager>
{
	/// <summary>
	/// Assigned in Start, so members that read it depend on Start having run first.
	/// </summary>
	private GameDataManager gdm;
	/// <summary>
	/// Source rows for ConstructTutorialText; each row carries the progress_id it is grouped under.
	/// </summary>
	public TutorialText tutorialText;
	/// <summary>
	/// Written by Initialize; Prologue until then.
	/// </summary>
	public TutorialProgress nowTutorial = TutorialProgress.Prologue;
    public GameObject uiRoot;
    public GameObject arrowObj;
    public GameObject touchObj;
    /// <summary>
    /// Its UIButton is switched off for half a second after each tutorial tap by
    /// SetBanContinuityTapDialog.
    /// </summary>
    public GameObject maskObject;
    /// <summary>
    /// ChangeMaskColor changes only this sprite's colour; the mask's visibility is set through
    /// maskObject.
    /// </summary>
    public UISprite imgMask;
	public DialogMessage dialogMessage;
    public GameObject texCorrelationDiagram;
    public GameObject NamingWindow;
    public UIInput inputName;
    /// <summary>
    /// Original parent of each picked-up object, keyed by the object's final name segment; created
    /// on the first PickUpGameObject call and null before it, which is why the batch methods check
    /// it for null.
    /// </summary>
    private Dictionary<string, Transform> pickUpObjParents;
    /// <summary>
    /// Original layer per picked-up object, with the same keys and lifetime as pickUpObjParents.
    /// </summary>
    private Dictionary<string, int> pickUpObjLayers;
    /// <summary>
    /// Original local position per picked-up object, restored after reparenting because SetParent
    /// keeps the world position by default.
    /// </summary>
    private Dictionary<string, Vector3> pickUpObjPos;
	/// <summary>
	/// Selects one of the three mask alphas applied in ChangeMaskColor.
	/// </summary>
	public enum MaskType
	{
		Black = 0,
		Clear,
		Hide,
	}
	/// <summary>
	/// Progress id mapped to that step's text rows, kept in the order they appear in
	/// tutorialText.param.
	/// </summary>
	public Dictionary<int, List<TutorialText.Param>> dicTutorialText;
	/// <summary>
	/// Called once per frame by Update while not null; Initialize replaces it when it starts a step
	/// handler, and cases that create no handler leave the previous value in place.
	/// </summary>
	public Action processingCallback;
    /// <summary>
    /// One-shot: OnButtonCallback calls it and then sets it back to null.
    /// </summary>
    public Action onBtnCallback;
    public UIButton goBtn;
    public bool isFormationInit;
    /// <summary>
    /// Once true, Initialize returns early for the Equip step, so that handler is created only once
    /// and the UI root and mask are not touched again.
    /// </summary>
    public bool isTutorialEquipInit;
    /// <summary>
    /// Same one-time guard as isTutorialEquipInit, applied to the UnitFormation step.
    /// </summary>
    public bool isTutorialUnitFormationInit;
    public GameObject targetChangeDesc;

	void Awake()
	{
		// A second copy, for example one placed in a scene that is loaded again, is not the
		// registered instance and destroys its whole GameObject.
		if (this != SingletonMonoBehaviour<TutorialManager>.Instance)
		{
			Destroy(this.gameObject);
		}
		else
		{
			// The surviving instance outlives scene loads, so its dictionaries and flags carry
			// over between the tutorial scenes.
			DontDestroyOnLoad(this.gameObject);
		}
	}

    void Start()
	{
		// Initialize reads dicTutorialText, so it must not run before this Start has built the
		// dictionary.
		gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
        ConstructTutorialText();
    }

	void Update()
	{
        // The null check allows frames in which no step is active; Processing runs each frame
        // until the callback is replaced.
        if (processingCallback != null)
        {
            processingCallback();
        }
    }

    public void TargetChangeDesc(bool _isActive)
    {
        // targetChangeDesc must be assigned, since it is used without a null check.
        targetChangeDesc.SetActive(_isActive);
    }

    /// <summary>
    /// tutorial_textをconfig化
    /// </summary>
    public void ConstructTutorialText()
	{
		// A new dictionary is built on each call, so calling again regroups the rows instead of
		// adding duplicates. Example: rows with progress ids 3, 3, 5 produce {3: [first, second],
		// 5: [third]}.
		dicTutorialText = new Dictionary<int, List<TutorialText.Param>>();

		foreach (TutorialText.Param _param in tutorialText.param)
		{
			if (dicTutorialText.ContainsKey(_param.progress_id))
			{
				dicTutorialText[_param.progress_id].Add(_param);
			}
			else
			{
				List<TutorialText.Param> paramList = new List<TutorialText.Param>();
				paramList.Add(_param);
				dicTutorialText.Add(_param.progress_id, paramList);
			}
		}
	}

	/// <summary>
	/// 指定チュートリアル初期化
	/// </summary>
	public void Initialize(TutorialProgress _progress)
	{
		// nowTutorial is set before the lookup, and the lookup uses the enum's integer value as
		// the dictionary key.
		nowTutorial = _progress;
		// When no rows exist for this progress, the handler is constructed with null instead of an
		// empty list.
		List<TutorialText.Param> textParamList = null;
		if (dicTutorialText.ContainsKey((int)nowTutorial))
		{
			textParamList = dicTutorialText[(int)nowTutorial];
		}
        // Each case builds the matching step object and stores its Processing method, so Update
        // starts driving that step on the next frame. Example: Battle2 creates a TutorialBattle2
        // from the rows under key (int)TutorialProgress.Battle2.
        switch (nowTutorial)
        {
            case TutorialProgress.Battle1:
                TutorialBattle1 bt1 = new TutorialBattle1(textParamList);
                processingCallback = bt1.Processing;
                break;
            case TutorialProgress.Formation:
                TutorialFriend fo = new TutorialFriend(textParamList);
                processingCallback = fo.Processing;
                break;
            case TutorialProgress.Battle2:
                TutorialBattle2 bt2 = new TutorialBattle2(textParamList);
                processingCallback = bt2.Processing;
                break;
            case TutorialProgress.MyPage:
                TutorialMyPage mp = new TutorialMyPage(textParamList);
                processingCallback = mp.Processing;
                break;
            case TutorialProgress.ItemMenu:
                TutorialItemMenu im = new TutorialItemMenu(textParamList);
                processingCallback = im.Processing;
                break;
            case TutorialProgress.Alchemy:
                TutorialAlchemy al = new TutorialAlchemy(textParamList);
                processingCallback = al.Processing;
                break;
            case TutorialProgress.AcceUp:
                TutorialAcceStrength aup = new TutorialAcceStrength(textParamList);
                processingCallback = aup.Processing;
                break;
            case TutorialProgress.AcceEvo:
                TutorialAcceEvolution aevo = new TutorialAcceEvolution(textParamList);
                processingCallback = aevo.Processing;
                break;
            case TutorialProgress.AcceGear:
                TutorialAcceGear agear = new TutorialAcceGear(textParamList);
                processingCallback = agear.Processing;
                break;
            case TutorialProgress.AcceAwake:
                TutorialAcceAwakening aa = new TutorialAcceAwakening(textParamList);
                processingCallback = aa.Processing;
                break;
            case TutorialProgress.UnitUp:
                TutorialUnitStrength uup = new TutorialUnitStrength(textParamList);
                processingCallback = uup.Processing;
                break;
            case TutorialProgress.UnitEvo:
                TutorialUnitEvolution uevo = new TutorialUnitEvolution(textParamList);
                processingCallback = uevo.Processing;
                break;
            case TutorialProgress.UnitGear:
                TutorialUnitGear ugear = new TutorialUnitGear(textParamList);
                processingCallback = ugear.Processing;
                break;
            case TutorialProgress.Equip:
                // This early return skips SetUiRoot and ChangeMaskColor at the end as well, not
                // only the handler creation.
                if (isTutorialEquipInit)
                {
                    return;
                }
                TutorialEquip ue = new TutorialEquip(textParamList);
                processingCallback = ue.Processing;
                isTutorialEquipInit = true;
                break;
            case TutorialProgress.Gacha:
                TutorialGacha ug = new TutorialGacha(textParamList);
                processingCallback = ug.Processing;
                break;
            case TutorialProgress.UnitFormation:
                if (isTutorialUnitFormationInit)
                {
                    return;
                }
                TutorialUnitFormation uf = new TutorialUnitFormation(textParamList);
                processingCallback = uf.Processing;
                isTutorialUnitFormationInit = true;
                break;
            // Opening and BasicTutorialEnd create no handler, and values not listed also fall
            // through; in each case processingCallback keeps its previous value.
            case TutorialProgress.Opening:
                break;
            case TutorialProgress.BasicTutorialEnd:
                break;
            case TutorialProgress.Multi:
                TutorialMulti tm = new TutorialMulti(textParamList);
                processingCallback = tm.Processing;
                break;
            case TutorialProgress.Arena:
                TutorialArena ta = new TutorialArena(textParamList);
                processingCallback = ta.Processing;
                break;
        }
        // Every path that gets past the switch shows the UI root and sets the nearly transparent
        // Clear mask.
        SetUiRoot();
		ChangeMaskColor(MaskType.Clear);
	}

    /// <summary>
    /// 指定シーンへ
    /// </summary>
    public void LoadTutorialScene()
	{
        // Progress is read from GameDataManager itself, not from nowTutorial, so the scene follows
        // the saved progress even if Initialize has not run for it.
        TutorialProgress _progress = SingletonMonoBehaviour<GameDataManager>.Instance.tutorialProgress;
		SetUiRoot();
		// The UI root and Clear mask are set before the load, so they are already in place when
		// the new scene opens.
		ChangeMaskColor(MaskType.Clear);
		switch (_progress)
		{
		case TutorialProgress.Prologue:
			SceneControl.Load(SceneType.Prologue);
			break;
		// Both tutorial battles share setup: the battle selection is filled, the header/footer is
		// hidden, and any pending scene-load callback is cleared before the Battle scene loads.
		case TutorialProgress.Battle1:
            case TutorialProgress.Battle2:
                SetTutorialBattleInfo();
                SingletonMonoBehaviour<HeaderFooterManager>.Instance.DisplayHf(false);
                SceneControl.callback = null;
                SceneControl.Load (SceneType.Battle);
			break;
			case TutorialProgress.Formation:
			// A dummy clear record is written before the World scene opens, so the world view sees
			// the first battle as cleared.
			SetBattle1ClearData();
			SceneControl.Load(SceneType.World);
			break;
			case TutorialProgress.MyPage:
			SceneControl.Load(SceneType.MyPage);
			break;
		    case TutorialProgress.ItemMenu:
            // The mypage BGM starts before every menu scene load in this switch except MyPage
            // itself.
            SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM("system", "mypage");
            SceneControl.Load(SceneType.ItemMenu);
			break;
		    case TutorialProgress.Alchemy:
            SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM("system", "mypage");
            SceneControl.Load(SceneType.Alchemy);
			break;
               // All four accessory steps open the ItemMenu scene.
               case TutorialProgress.AcceUp:
            case TutorialProgress.AcceEvo:
            case TutorialProgress.AcceGear:
            case TutorialProgress.AcceAwake:
            SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM("system", "mypage");
            SceneControl.Load(SceneType.ItemMenu);
            break;
            // The unit steps, Equip, Gacha and UnitFormation all open the Unit scene; progress
            // values not listed in this switch load nothing.
            case TutorialProgress.UnitUp:
            case TutorialProgress.UnitEvo:
            case TutorialProgress.UnitGear:
            case TutorialProgress.Equip:
            case TutorialProgress.Gacha:
            case TutorialProgress.UnitFormation:
            SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM("system", "mypage");
            SceneControl.Load(SceneType.Unit);
            break;
        }
	}

    public void SetUiRoot(bool _isActive = true)
    {
        // The dialog's flashing-tail coroutine is stopped only when hiding and only if one is
        // recorded; showing the root leaves it alone.
        if (!_isActive && dialogMessage.flashingTailCoroutine != null)
        {
            StopCoroutine(dialogMessage.flashingTailCoroutine);
        }
        uiRoot.SetActive(_isActive);
    }

	public void SetButtonCallback(Action _callback)
	{
		// Replaces any callback still pending, so only the most recent one fires.
		onBtnCallback = _callback;
	}

    public void MaskEnable(bool isEnable)
    {
        maskObject.SetActive(isEnable);
    }

    public void OnButtonCallback()
	{
		if (onBtnCallback != null)
		{
			// The field is cleared after the call returns, so a callback that registers a new one
			// from inside itself has it removed immediately.
			onBtnCallback();
			onBtnCallback = null;
		}
	}

    /// <summary>
    /// チュートリアルウィンドウ、タップ連続不能化
    /// </summary>
    IEnumerator SetBanContinuityTapDialog()
    {
        // The mask's button is disabled for half a second and then enabled again, so a fast double
        // tap on the dialog cannot skip two steps at once.
        maskObject.GetComponent<UIButton>().enabled = false;
        yield return new WaitForSeconds(0.5f);
        maskObject.GetComponent<UIButton>().enabled = true;
    }

    /// <summary>
    /// チュートリアルウィンドウ、PickUpObjctに、タップ連続不能化
    /// </summary>
    IEnumerator SetBanContinuityTapPickUpObj()
    {
        // Nothing has been picked up yet, so there are no colliders to block.
        if (pickUpObjParents == null)
            yield break;
        List<BoxCollider> bosList = new List<BoxCollider>();
        foreach (var _pickUpObjKey in pickUpObjParents.Keys)
        {
            // The lookup uses the stored original parent of each picked-up object; if that parent
            // has no BoxCollider, the collider on its UIButton's tweenTarget is used instead.
            BoxCollider boxCollider = pickUpObjParents[_pickUpObjKey].gameObject.GetComponent<BoxCollider>();
            if (boxCollider == null)
            {
                UIButton uiButton = pickUpObjParents[_pickUpObjKey].gameObject.GetComponent<UIButton>();
                if (uiButton != null)
                {
                    boxCollider = uiButton.tweenTarget.gameObject.GetComponent<BoxCollider>();
                }
            }
            if (boxCollider == null)
            {
                // Entries without any collider are logged and left tappable.
                Debug.Log("Not found BoxCollider, SetBanContinuityTap() didn't execute for obj :" + _pickUpObjKey);
                continue;
            }
            // Only the colliders switched off here are stored, so the re-enable loop touches
            // exactly those.
            bosList.Add(boxCollider);
            boxCollider.enabled = false;
        }
        // Uses the same half-second window as SetBanContinuityTapDialog, since both are started
        // from the same tap.
        yield return new WaitForSeconds(0.5f);
        foreach (var _boxCollider in bosList)
        {
            // Unity objects destroyed during the wait compare equal to null, so colliders removed
            // in the meantime are skipped.
            if (_boxCollider != null)
            {
                _boxCollider.enabled = true;
            }
        }
    }

    public T GetObjComponent<T>(string _objName)
    {
        // GameObject.Find returns only active objects, and both the name and the requested type
        // are logged before the component is fetched.
        GameObject _obj = GameObject.Find(_objName);
        Debug.Log(_obj.name);
        Debug.Log(typeof(T));
        return _obj.GetComponent<T>();
    }

    /// <summary>
    /// チュートリアル用にゲームオブジェクト操作
    /// </summary>
    public void PickUpGameObject(string _name, Action _onCallback = null, bool _isCbClear = true)
    {
        // Find matches only active objects; if nothing is found, the method returns before
        // anything is recorded or changed.
        GameObject _obj = GameObject.Find(_name);
        if (_obj == null)
        {
            return;
        }
        // The object is deactivated while it is moved and reactivated after its parent and layer
        // have been changed.
        _obj.SetActive(false);

        if (pickUpObjParents == null)
        {
            pickUpObjParents = new Dictionary<string, Transform>();
        }
        if (_name.Contains("/"))  // パス指定の場合は末尾の名前だけをキーにする（ReturnPickUpGameObjectで探し出せるように）
        {
            int _str = _name.LastIndexOf('/');
            // Example: "Panel/Buttons/OkBtn" gives a LastIndexOf('/') result of 13, and Remove(0,
            // 14) leaves "OkBtn".
            _name = _name.Remove(0, _str + 1);
        }
        // The first record wins: picking up the same name again while it is already under uiRoot
        // keeps the original parent instead of storing uiRoot.
        if (!pickUpObjParents.ContainsKey(_name))
        {
            pickUpObjParents.Add(_name, _obj.transform.parent);
        }

        if (pickUpObjLayers == null)
        {
            pickUpObjLayers = new Dictionary<string, int>();
        }
        if (!pickUpObjLayers.ContainsKey(_name))
        {
            pickUpObjLayers.Add(_name, _obj.layer);
        }

        if (pickUpObjPos == null)
        {
            pickUpObjPos = new Dictionary<string, Vector3>();
        }
        if (!pickUpObjPos.ContainsKey(_name))
        {
            pickUpObjPos.Add(_name, _obj.transform.localPosition);
        }

        // With _isCbClear true, every existing onClick handler is removed, so the button does only
        // the tutorial action; with false, the tutorial action is added after the existing
        // handlers.
        UIButton _uiButton = _obj.GetComponent<UIButton>();
        if (_uiButton != null)
        {
            if (_isCbClear)
            {
                _uiButton.onClick.Clear();
            }
            if (_onCallback != null)
            {
                // The third argument marks the NGUI delegate as one-shot, and after the tutorial
                // action runs, the wrapper starts both tap-blocking coroutines.
                EventDelegate.Add(_uiButton.onClick, () =>
                {
                    _onCallback();
                    StartCoroutine(SetBanContinuityTapDialog());
                    StartCoroutine(SetBanContinuityTapPickUpObj());
                }, true);
            }
        }

        // Long-tap handling is switched off, so only a normal tap advances the tutorial.
        UIButtonLongTapComponent longTapComp = _obj.GetComponent<UIButtonLongTapComponent>();
        if (longTapComp != null)
        {
            longTapComp.enabled = false;
        }

        _obj.transform.SetParent(uiRoot.transform); // 手前表示
        // The layer is set on this GameObject only; its children keep their own layers.
        _obj.layer = 11;  // changeLayerAll()が、遅いので。。
        _obj.SetActive(true);
        // Makes sure the root that now holds the object is visible.
        SetUiRoot();
	}

    /// <summary>
    /// 操作したゲームオブジェクトを一括で戻す
    /// </summary>
    public void ReturnPickUpGameObject()
    {
        // No object has been picked up yet, so there is nothing to return.
        if (pickUpObjParents == null)
            return;
        foreach (var _kvp in pickUpObjParents)
        {
            // The per-name call is made with _isClear false because removing entries from
            // pickUpObjParents while iterating over it would throw; all three dictionaries are
            // cleared after the loop instead.
            ReturnPickUpGameObject(_kvp.Key);
        }
        pickUpObjParents.Clear();
        pickUpObjLayers.Clear();
        pickUpObjPos.Clear();
    }

    public void ReturnPickUpGameObject(string _name, bool _isClear = false)
    {
        // Transform.Find without a path searches only uiRoot's direct children, which is where
        // PickUpGameObject places objects, and it relies on the tail-name keys.
        Transform _obj = uiRoot.transform.Find(_name);
        _obj.gameObject.SetActive(false);
        if (pickUpObjParents.ContainsKey(_name))
        {
            // The parent is restored before the local position, because SetParent keeps the world
            // position and would otherwise leave the object offset.
            _obj.transform.SetParent(pickUpObjParents[_name]);
            if (_isClear)
            {
                // With _isClear, the entry is removed so a later batch return does not move this
                // object again.
                pickUpObjParents.Remove(_name);
            }
        }

        if (pickUpObjLayers.ContainsKey(_name))
        {
            _obj.gameObject.layer = pickUpObjLayers[_name];
            if (_isClear)
            {
                pickUpObjLayers.Remove(_name);
            }
        }

        if (pickUpObjPos.ContainsKey(_name))
        {
            _obj.transform.localPosition = pickUpObjPos[_name];
            if (_isClear)
            {
                pickUpObjPos.Remove(_name);
            }
        }

        // The object is hidden while it is moved back and shown once its parent, layer and
        // position have all been restored.
        _obj.gameObject.SetActive(true);
	}

	public void DestroyPickUpGameObject()
    {
        // Without any picked-up objects, there is nothing to destroy or clear.
        if (pickUpObjParents == null)
            return;
		foreach (var _kvp in pickUpObjParents)
        {
			// Unity's Destroy takes effect at the end of the frame, so the objects are still
			// present while the rest of this loop runs.
			DestroyPickUpGameObject(_kvp.Key);
        }

		if (pickUpObjParents != null)
            pickUpObjParents.Clear();
		if (pickUpObjLayers != null)
            pickUpObjLayers.Clear();
		if (pickUpObjPos != null)
            pickUpObjPos.Clear();
    }

	public void DestroyPickUpGameObject(string _name)
	{
		// Only direct children of uiRoot are searched, and names that are not found are ignored.
		Transform _obj = uiRoot.transform.Find(_name);
		if (_obj != null)
		{
			Destroy(_obj.gameObject);
		}
	}

    public void ChangeMaskColor(MaskType _type)
	{
		// Black sets alpha 0.6, Clear sets 0.01 and Hide sets fully opaque black; only the colour
		// changes, and the mask object's active state stays as it is.
		if (_type == MaskType.Black)
		{
			imgMask.color = new Color(0, 0, 0, 0.6f);
		}
		else if (_type == MaskType.Clear)
        {
            imgMask.color = new Color(0, 0, 0, 0.01f);
        }
        else if (_type == MaskType.Hide)
        {
            imgMask.color = new Color(0, 0, 0, 1);
        }
	}

	/// <summary>
	/// Dialog メッセージをセットする
	/// </summary>
	public void SetDialogMessage(TutorialText.Param _textParam, Action _callback, Vector2 _pos, DialogMessage.Size _size = DialogMessage.Size.Normal)
	{
		// The end flag and the typewriter are reset before Set so the new text types out from the
		// start.
		dialogMessage.isMessageEnd = false;
		dialogMessage.typewriter.Reset();
		dialogMessage.Set(
			_textParam, 
			() => 
			{
                // _callback is invoked without a null check, so callers must pass one; after it
                // returns, both tap-blocking coroutines start.
                _callback();
                StartCoroutine(SetBanContinuityTapDialog());
                StartCoroutine(SetBanContinuityTapPickUpObj());
            },
			_pos,
			_size, false);
	}

	public void DialogEnable(bool _isActive)
	{
        // Hiding stops the flashing-tail coroutine first, in the same way as SetUiRoot(false).
        if (!_isActive && dialogMessage.flashingTailCoroutine != null)
        {
            StopCoroutine(dialogMessage.flashingTailCoroutine);
        }

        dialogMessage.gameObject.SetActive(_isActive);
        // The dialog body is collapsed to zero height whether the dialog is being shown or hidden,
        // and the typewriter is reset.
        dialogMessage.dialogObj.transform.localScale = new Vector3(1, 0, 1);
        dialogMessage.typewriter.Reset();
	}

	public void SetArrow(Vector3 _pos)
	{
		// Scale and rotation are reset on every call, so a leftward rotation from
		// SetArrowTouchLeft does not carry over to the next arrow.
		arrowObj.transform.localScale = Vector3.one;
		arrowObj.transform.localPosition = _pos;
		arrowObj.SetActive(true);
		arrowObj.transform.rotation = Quaternion.Euler(0f, 0f, 0f);
	}

	public void SetArrowTouch(float x, float y)
	{
		// Example: (100, 200) puts the arrow at (100, 200) and the touch marker 58 units above it
		// at (100, 258).
		SetArrow(new Vector3(x, y, 0f));
		SetTouchObj(new Vector3(x, y + 58, 0f));
	}

	public void SetArrowTouchLeft(float x, float y)
	{
		SetArrow(new Vector3(x, y, 0f));
		// Example: (100, 200) puts the touch marker at (200, 202); the rotation is set after
		// SetArrow, which resets it to zero.
		SetTouchObj(new Vector3(x + 100, y + 2, 0f));
		arrowObj.transform.rotation = Quaternion.Euler(0f, 0f, 270f);
	}

	public void SetTouchObj(Vector3 _pos)
	{
		// Positions are local to the marker's parent, just as they are for the arrow.
		touchObj.transform.localPosition = _pos;
		touchObj.SetActive(true);
	}

    public void ViewCorrelationDiagram(bool _isView)
    {
        // Shows or hides the correlation diagram texture.
        texCorrelationDiagram.SetActive(_isView);
    }

	public void AllHide()
	{
		// Unlike CommonHide, this also closes the dialog window; both return every picked-up
		// object to where it came from.
		dialogMessage.CloseWindow();
		arrowObj.SetActive(false);
		touchObj.SetActive(false);
		ReturnPickUpGameObject();
	}

    public void CommonHide()
    {
        // The dialog is left open while the arrow and touch marker are hidden and picked-up
        // objects are returned.
        arrowObj.SetActive(false);
        touchObj.SetActive(false);
        ReturnPickUpGameObject();
    }

    public void InitView()
    {
        // Hiding the root also stops the dialog's flashing coroutine; picked-up objects are not
        // returned here.
        SetUiRoot(false);
        dialogMessage.CloseWindow();
        arrowObj.SetActive(false);
        touchObj.SetActive(false);
        ViewCorrelationDiagram(false);
        NamingWindow.SetActive(false);
        TargetChangeDesc(false);
        dialogMessage.gameObject.SetActive(false);
    }

    public void GoToNextTutorial()
    {
        // The tutorial always plays as a single-player battle, with Photon put into offline mode
        // before the data is loaded.
        gdm.battleMode = GameDataManager.BattleMode.Single;
        PhotonNetwork.offlineMode = true;

        // マスターデータを入れる！
        SingletonMonoBehaviour<MasterDataManager>.Instance.LoadData(() =>
        {
            // キャラチップ画像取得
            TutorialCharaImage.LoadTutorialCharaImage(() =>
            {
                //construction
                gdm.Construction();
                // The enum is compared by its declared order. Example: a progress greater than
                // MyPage but not greater than ItemMenu runs TutorialBattle2 but not
                // TutorialAlchemy; these eight checks rebuild the local results of steps that are
                // already done.
                if (gdm.tutorialProgress > TutorialProgress.Formation)
                {
                    SingletonMonoBehaviour<TutorialManager>.Instance.TutorialBattle1();
                }
                if (gdm.tutorialProgress > TutorialProgress.MyPage)
                {
                    SingletonMonoBehaviour<TutorialManager>.Instance.TutorialBattle2();
                }
                if (gdm.tutorialProgress > TutorialProgress.ItemMenu)
                {
                    SingletonMonoBehaviour<TutorialManager>.Instance.TutorialAlchemy();
                }
                if (gdm.tutorialProgress > TutorialProgress.UnitUp)
                {
                    SingletonMonoBehaviour<TutorialManager>.Instance.TutorialUnitStrength();
                }
                if (gdm.tutorialProgress > TutorialProgress.UnitEvo)
                {
                    SingletonMonoBehaviour<TutorialManager>.Instance.TutorialUnitEvo();
                }
                if (gdm.tutorialProgress > TutorialProgress.UnitGear)
                {
                    SingletonMonoBehaviour<TutorialManager>.Instance.TutorialUnitGear();
                }
                if (gdm.tutorialProgress > TutorialProgress.Equip)
                {
                    SingletonMonoBehaviour<TutorialManager>.Instance.TutorialUnitEquip();
                }
                if (gdm.tutorialProgress > TutorialProgress.Gacha)
                {
                    SingletonMonoBehaviour<TutorialManager>.Instance.TutorialGacha();
                }

                // トロフィー、ミッション用のマスターデータ追加
                AddTutorialTrophyMasterData();

                // イベントプログレスデータ追加
                AddTutorialEventProgressMasterData();

                // クエストデータ追加
                AddTutorialQuestMasterData();

                // フィールドデータ追加
                AddTutorialFieldMasterData();

                // エネミーデータ追加
                AddTutorialEnemyMasterData();
                // Battle setup runs after gdm.Construction, because it reads the unit formation
                // and the user's units.
                SetTutorialBattleInfo();

                // This is the last step of the nested callbacks, so the scene loads only after the
                // master data, the images and every injected row are ready.
                SingletonMonoBehaviour<TutorialManager>.Instance.LoadTutorialScene();
            });
        });
	}

    private void SetTutorialBattleInfo()
    {
        // The tutorial battle always uses destination 1 and dungeon (1, 1, 1).
        gdm.selectDestinationId = 1;
        gdm.selectDungeon = SingletonMonoBehaviour<MasterDataManager>.Instance.GetDungeon(1, 1, 1);
        // Example: progress Battle2 gives 2 and any other value gives 1, which matches the
        // quest_id 1 and 2 rows injected by AddTutorialQuestMasterData.
        int _tuts_no = gdm.tutorialProgress == TutorialProgress.Battle2 ? 2 : 1;
        gdm.selectQuest = SingletonMonoBehaviour<MasterDataManager>.Instance.GetQuest(1, 1, 1, _tuts_no);
        gdm.isFromWorldBattle = true;
        gdm.battleMode = GameDataManager.BattleMode.Single;
        // The list is rebuilt from scratch, so units from an earlier call do not accumulate.
        gdm.battleUnits = new List<UnitData>();
        var fmtSlots = gdm.unitFormation.GetFormation();
        foreach (var fmtSlot in fmtSlots)
        {
            // Slots whose unique id is zero or negative are skipped.
            if (fmtSlot.unique_unit_id <= 0)
            {
                continue;
            }
            var unitData = gdm.userUnit.GetUnitData(fmtSlot.unique_unit_id);
            // A unit without any mastered skill gets a single SkillInfo(1, 1), so every unit in
            // the battle has at least one skill.
            if (unitData.masterdSkillInfos == null || unitData.masterdSkillInfos.Count <= 0)
            {
                var skillInfo = new SkillInfo(1, 1);
                unitData.masterdSkillInfos = new List<SkillInfo>();
                unitData.masterdSkillInfos.Add(skillInfo);
            }
            gdm.battleUnits.Add(unitData);
        }
        // The friend unit, if any, is appended after all formation units.
        if (gdm.battleFriend != null)
        {
            gdm.battleUnits.Add(gdm.battleFriend);
        }
    }

    private void AddTutorialTrophyMasterData()
    {
        // TrophyReward
        var tparam = new MasterTrophyReward.Param();
        // Six reward rows with trophy and mission ids -1 to -6, each giving 10 of an item of type
        // 8; rows -3 and -4 give the same item id 3.
        tparam.trophy_id = -1;
        tparam.mission_id = -1;
        tparam.item_type = 8;
        tparam.item_id = 1;
        tparam.item_count = 10;
        tparam.is_icon = 1;
        SingletonMonoBehaviour<MasterDataManager>.Instance.master_trophyreward.param.Add(tparam);

        tparam = new MasterTrophyReward.Param();
        tparam.trophy_id = -2;
        tparam.mission_id = -2;
        tparam.item_type = 8;
        tparam.item_id = 2;
        tparam.item_count = 10;
        tparam.is_icon = 1;
        SingletonMonoBehaviour<MasterDataManager>.Instance.master_trophyreward.param.Add(tparam);

        tparam = new MasterTrophyReward.Param();
        tparam.trophy_id = -3;
        tparam.mission_id = -3;
        tparam.item_type = 8;
        tparam.item_id = 3;
        tparam.item_count = 10;
        tparam.is_icon = 1;
        SingletonMonoBehaviour<MasterDataManager>.Instance.master_trophyreward.param.Add(tparam);

        tparam = new MasterTrophyReward.Param();
        tparam.trophy_id = -4;
        tparam.mission_id = -4;
        tparam.item_type = 8;
        tparam.item_id = 3;
        tparam.item_count = 10;
        tparam.is_icon = 1;
        SingletonMonoBehaviour<MasterDataManager>.Instance.master_trophyreward.param.Add(tparam);

        tparam = new MasterTrophyReward.Param();
        tparam.trophy_id = -5;
        tparam.mission_id = -5;
        tparam.item_type = 8;
        tparam.item_id = 4;
        tparam.item_count = 10;
        tparam.is_icon = 1;
        SingletonMonoBehaviour<MasterDataManager>.Instance.master_trophyreward.param.Add(tparam);

        tparam = new MasterTrophyReward.Param();
        tparam.trophy_id = -6;
        tparam.mission_id = -6;
        tparam.item_type = 8;
        tparam.item_id = 5;
        tparam.item_count = 10;
        tparam.is_icon = 1;
        SingletonMonoBehaviour<MasterDataManager>.Instance.master_trophyreward.param.Add(tparam);


        // TrophyCondition
        var trophyCondition = new MasterTrophyCondition.Param();
        // Each condition row shares its trophy_id and mission_id with the reward row above, so the
        // pairs -1 to -6 match one to one.
        trophyCondition.trophy_id = -1;
        trophyCondition.mission_id = -1;
        trophyCondition.condition_type = 1;
        SingletonMonoBehaviour<MasterDataManager>.Instance.master_trophycondition.param.Add(trophyCondition);

        trophyCondition = new MasterTrophyCondition.Param();
        trophyCondition.trophy_id = -2;
        trophyCondition.mission_id = -2;
        trophyCondition.condition_type = 8;
        SingletonMonoBehaviour<MasterDataManager>.Instance.master_trophycondition.param.Add(trophyCondition);

        trophyCondition = new MasterTrophyCondition.Param();
        trophyCondition.trophy_id = -3;
        trophyCondition.mission_id = -3;
        trophyCondition.condition_type = 19;
        SingletonMonoBehaviour<MasterDataManager>.Instance.master_trophycondition.param.Add(trophyCondition);

        trophyCondition = new MasterTrophyCondition.Param();
        trophyCondition.trophy_id = -4;
        trophyCondition.mission_id = -4;
        trophyCondition.condition_type = 1;
        SingletonMonoBehaviour<MasterDataManager>.Instance.master_trophycondition.param.Add(trophyCondition);

        trophyCondition = new MasterTrophyCondition.Param();
        trophyCondition.trophy_id = -5;
        trophyCondition.mission_id = -5;
        trophyCondition.condition_type = 3;
        SingletonMonoBehaviour<MasterDataManager>.Instance.master_trophycondition.param.Add(trophyCondition);

        trophyCondition = new MasterTrophyCondition.Param();
        trophyCondition.trophy_id = -6;
        trophyCondition.mission_id = -6;
        trophyCondition.condition_type = 2;
        SingletonMonoBehaviour<MasterDataManager>.Instance.master_trophycondition.param.Add(trophyCondition);
    }

    private void AddTutorialEventProgressMasterData()
    {
        var epparam = new MasterEventProgress.Param();
        // Two progress rows for event 1 in dungeon 1: progress_id -2 points to quest 1, and
        // progress_id -1 points to quest 2; SetBattle1ClearData records progress -1.
        epparam.id = 0;
        epparam.event_id = 1;
        epparam.progress_id = -2;
        epparam.world_id = 1;
        epparam.age_id = 1;
        epparam.mainland_id = 1;
        epparam.dungeon_id = 1;
        epparam.quest_id = 1;
        epparam.scenario_id = 0;
        epparam.next_progress_id = 0;
        epparam.mypage_bg_id = 4;
        epparam.destination_id = 1;
        SingletonMonoBehaviour<MasterDataManager>.Instance.master_event_progress.param.Add(epparam);

        epparam = new MasterEventProgress.Param();
        epparam.id = 0;
        epparam.event_id = 1;
        epparam.progress_id = -1;
        epparam.world_id = 1;
        epparam.age_id = 1;
        epparam.mainland_id = 1;
        epparam.dungeon_id = 1;
        epparam.quest_id = 2;
        epparam.scenario_id = 0;
        epparam.next_progress_id = 0;
        epparam.mypage_bg_id = 4;
        epparam.destination_id = 1;
        SingletonMonoBehaviour<MasterDataManager>.Instance.master_event_progress.param.Add(epparam);
    }

    private void AddTutorialQuestMasterData()
    {
        // Quest rows 1 and 2, both with cost 1 and challenge level 1, match the two quest numbers
        // chosen in SetTutorialBattleInfo.
        var qparam = new MasterQuest.Param();
        qparam.id = 0;
        qparam.event_id = 1;
        qparam.world_id = 1;
        qparam.dungeon_id = 1;
        qparam.quest_id = 1;
        qparam.cost = 1;
        qparam.challenge_level = 1;
        qparam.name = "チュートリアルクエスト(1-1)";
        SingletonMonoBehaviour<MasterDataManager>.Instance.master_quest.param.Add(qparam);

        qparam = new MasterQuest.Param();
        qparam.id = 0;
        qparam.event_id = 1;
        qparam.world_id = 1;
        qparam.dungeon_id = 1;
        qparam.quest_id = 2;
        qparam.cost = 1;
        qparam.challenge_level = 1;
        qparam.name = "チュートリアルクエスト(1-2)";
        SingletonMonoBehaviour<MasterDataManager>.Instance.master_quest.param.Add(qparam);
    }

    private void AddTutorialFieldMasterData()
    {
        // Both tutorial quests use the same map path and prefab name for wave 1.
        var fparam = new MasterField.Param();
        fparam.id = 0;
        fparam.event_id = 1;
        fparam.world_id = 1;
        fparam.dungeon_id = 1;
        fparam.quest_id = 1;
        fparam.wave_id = 1;
        fparam.path = "Maps/bm01";
        fparam.name = "Bm01Prefab";
        SingletonMonoBehaviour<MasterDataManager>.Instance.master_field.param.Add(fparam);

        fparam = new MasterField.Param();
        fparam.id = 0;
        fparam.event_id = 1;
        fparam.world_id = 1;
        fparam.dungeon_id = 1;
        fparam.quest_id = 2;
        fparam.wave_id = 1;
        fparam.path = "Maps/bm01";
        fparam.name = "Bm01Prefab";
        SingletonMonoBehaviour<MasterDataManager>.Instance.master_field.param.Add(fparam);
    }

    private void AddTutorialEnemyMasterData()
    {
        // MasterEnemyAppendStatus
        var appendStatus = new MasterEnemyAppendStatus.Param();
        // Seven rows for unit ids 11, 21, 31, 41, 51, 61 and 172, all with id and status_id -1;
        // each of the first six has one resistance at 30 and another at -50.
        appendStatus.id = -1;
        appendStatus.unit_id = 11;
        appendStatus.status_id = -1;
        appendStatus.hp = 21;
        appendStatus.sp = 5;
        appendStatus.power = 30;
        appendStatus.defence = 10;
        appendStatus.intelligence = 25;
        appendStatus.speed = 20;
        appendStatus.avoidance = 0;
        appendStatus.fire_resistant = 30f;
        appendStatus.water_resistant = -50f;
        appendStatus.wind_resistant = 0f;
        appendStatus.earth_resistant = 0f;
        appendStatus.light_resistant = 0f;
        appendStatus.dark_resistant = 0f;
        appendStatus.poison_resistant = 0f;
        appendStatus.darkness_resistant = 0f;
        appendStatus.silence_resistant = 0f;
        appendStatus.sleep_resistant = 0f;
        appendStatus.fog_resistant = 0f;
        appendStatus.paralyze_resistant = 0f;
        appendStatus.attack_resistant = 0f;
        appendStatus.spell_resistant = 0f;
        appendStatus.bless_resistant = 0f;
        appendStatus.death_resistant = 0f;
        appendStatus.happiness = 0f;
        SingletonMonoBehaviour<MasterDataManager>.Instance.master_enemyappendstatus.param.Add(appendStatus);

        appendStatus = new MasterEnemyAppendStatus.Param();
        appendStatus.id = -1;
        appendStatus.unit_id = 21;
        appendStatus.status_id = -1;
        appendStatus.hp = 18;
        appendStatus.sp = 12;
        appendStatus.power = 30;
        appendStatus.defence = 11;
        appendStatus.intelligence = 23;
        appendStatus.speed = 22;
        appendStatus.avoidance = 0;
        appendStatus.fire_resistant = 0f;
        appendStatus.water_resistant = 30f;
        appendStatus.wind_resistant = 0f;
        appendStatus.earth_resistant = -50f;
        appendStatus.light_resistant = 0f;
        appendStatus.dark_resistant = 0f;
        appendStatus.poison_resistant = 0f;
        appendStatus.darkness_resistant = 0f;
        appendStatus.silence_resistant = 0f;
        appendStatus.sleep_resistant = 0f;
        appendStatus.fog_resistant = 0f;
        appendStatus.paralyze_resistant = 0f;
        appendStatus.attack_resistant = 0f;
        appendStatus.spell_resistant = 0f;
        appendStatus.bless_resistant = 0f;
        appendStatus.death_resistant = 0f;
        appendStatus.happiness = 0f;
        SingletonMonoBehaviour<MasterDataManager>.Instance.master_enemyappendstatus.param.Add(appendStatus);

        appendStatus = new MasterEnemyAppendStatus.Param();
        appendStatus.id = -1;
        appendStatus.unit_id = 31;
        appendStatus.status_id = -1;
        appendStatus.hp = 22;
        appendStatus.sp = 8;
        appendStatus.power = 30;
        appendStatus.defence = 10;
        appendStatus.intelligence = 22;
        appendStatus.speed = 24;
        appendStatus.avoidance = 0;
        appendStatus.fire_resistant = -50f;
        appendStatus.water_resistant = 0f;
        appendStatus.wind_resistant = 30f;
        appendStatus.earth_resistant = 0f;
        appendStatus.light_resistant = 0f;
        appendStatus.dark_resistant = 0f;
        appendStatus.poison_resistant = 0f;
        appendStatus.darkness_resistant = 0f;
        appendStatus.silence_resistant = 0f;
        appendStatus.sleep_resistant = 0f;
        appendStatus.fog_resistant = 0f;
        appendStatus.paralyze_resistant = 0f;
        appendStatus.attack_resistant = 0f;
        appendStatus.spell_resistant = 0f;
        appendStatus.bless_resistant = 0f;
        appendStatus.death_resistant = 0f;
        appendStatus.happiness = 0f;
        SingletonMonoBehaviour<MasterDataManager>.Instance.master_enemyappendstatus.param.Add(appendStatus);

        appendStatus = new MasterEnemyAppendStatus.Param();
        appendStatus.id = -1;
        appendStatus.unit_id = 41;
        appendStatus.status_id = -1;
        appendStatus.hp = 20;
        appendStatus.sp = 11;
        appendStatus.power = 30;
        appendStatus.defence = 11;
        appendStatus.intelligence = 22;
        appendStatus.speed = 20;
        appendStatus.avoidance = 0;
        appendStatus.fire_resistant = 0f;
        appendStatus.water_resistant = 0f;
        appendStatus.wind_resistant = -50f;
        appendStatus.earth_resistant = 30f;
        appendStatus.light_resistant = 0f;
        appendStatus.dark_resistant = 0f;
        appendStatus.poison_resistant = 0f;
        appendStatus.darkness_resistant = 0f;
        appendStatus.silence_resistant = 0f;
        appendStatus.sleep_resistant = 0f;
        appendStatus.fog_resistant = 0f;
        appendStatus.paralyze_resistant = 0f;
        appendStatus.attack_resistant = 0f;
        appendStatus.spell_resistant = 0f;
        appendStatus.bless_resistant = 0f;
        appendStatus.death_resistant = 0f;
        appendStatus.happiness = 0f;
        SingletonMonoBehaviour<MasterDataManager>.Instance.master_enemyappendstatus.param.Add(appendStatus);

        appendStatus = new MasterEnemyAppendStatus.Param();
        appendStatus.id = -1;
        appendStatus.unit_id = 51;
        appendStatus.status_id = -1;
        appendStatus.hp = 20;
        appendStatus.sp = 11;
        appendStatus.power = 30;
        appendStatus.defence = 11;
        appendStatus.intelligence = 22;
        appendStatus.speed = 20;
        appendStatus.avoidance = 0;
        appendStatus.fire_resistant = 0f;
        appendStatus.water_resistant = 0f;
        appendStatus.wind_resistant = 0f;
        appendStatus.earth_resistant = 0f;
        appendStatus.light_resistant = 30f;
        appendStatus.dark_resistant = -50f;
        appendStatus.poison_resistant = 0f;
        appendStatus.darkness_resistant = 0f;
        appendStatus.silence_resistant = 0f;
        appendStatus.sleep_resistant = 0f;
        appendStatus.fog_resistant = 0f;
        appendStatus.paralyze_resistant = 0f;
        appendStatus.attack_resistant = 0f;
        appendStatus.spell_resistant = 0f;
        appendStatus.bless_resistant = 0f;
        appendStatus.death_resistant = 0f;
        appendStatus.happiness = 0f;
        SingletonMonoBehaviour<MasterDataManager>.Instance.master_enemyappendstatus.param.Add(appendStatus);

        appendStatus = new MasterEnemyAppendStatus.Param();
        appendStatus.id = -1;
        appendStatus.unit_id = 61;
        appendStatus.status_id = -1;
        appendStatus.hp = 31;
        appendStatus.sp = 5;
        appendStatus.power = 30;
        appendStatus.defence = 9;
        appendStatus.intelligence = 16;
        appendStatus.speed = 19;
        appendStatus.avoidance = 0;
        appendStatus.fire_resistant = 0f;
        appendStatus.water_resistant = 0f;
        appendStatus.wind_resistant = 0f;
        appendStatus.earth_resistant = 0f;
        appendStatus.light_resistant = -50f;
        appendStatus.dark_resistant = 30f;
        appendStatus.poison_resistant = 0f;
        appendStatus.darkness_resistant = 0f;
        appendStatus.silence_resistant = 0f;
        appendStatus.sleep_resistant = 0f;
        appendStatus.fog_resistant = 0f;
        appendStatus.paralyze_resistant = 0f;
        appendStatus.attack_resistant = 0f;
        appendStatus.spell_resistant = 0f;
        appendStatus.bless_resistant = 0f;
        appendStatus.death_resistant = 0f;
        appendStatus.happiness = 0f;
        SingletonMonoBehaviour<MasterDataManager>.Instance.master_enemyappendstatus.param.Add(appendStatus);

        appendStatus = new MasterEnemyAppendStatus.Param();
        appendStatus.id = -1;
        appendStatus.unit_id = 172;
        appendStatus.status_id = -1;
        appendStatus.hp = 150;
        appendStatus.sp = 13;
        appendStatus.power = 45;
        appendStatus.defence = 15;
        appendStatus.intelligence = 11;
        appendStatus.speed = 21;
        appendStatus.avoidance = 0;
        appendStatus.fire_resistant = 0f;
        appendStatus.water_resistant = -50f;
        appendStatus.wind_resistant = 0f;
        appendStatus.earth_resistant = 0f;
        appendStatus.light_resistant = 0f;
        appendStatus.dark_resistant = 0f;
        appendStatus.poison_resistant = 0f;
        appendStatus.darkness_resistant = 0f;
        appendStatus.silence_resistant = 0f;
        appendStatus.sleep_resistant = 0f;
        appendStatus.fog_resistant = 0f;
        appendStatus.paralyze_resistant = 0f;
        appendStatus.attack_resistant = 0f;
        appendStatus.spell_resistant = 0f;
        appendStatus.bless_resistant = 0f;
        appendStatus.death_resistant = 0f;
        appendStatus.happiness = 0f;
        SingletonMonoBehaviour<MasterDataManager>.Instance.master_enemyappendstatus.param.Add(appendStatus);

        // 救助調合データ
        var pparam = new MasterPreparationRecipe.Param();
        // A single preparation recipe row with id 0 and need_money 0, added alongside the enemy
        // data.
        pparam.id = 0;
        pparam.name = "キュアエイド";
        pparam.description = "魔者1体のHPを小回復する（HPの20％回復）";
        pparam.item_id = 1;
        pparam.item_type = 6;
        pparam.need_money = 0;
        pparam.rarity = 2;
        SingletonMonoBehaviour<MasterDataManager>.Instance.master_preparationrecipe.param.Add(pparam);

        // MasterEnemySkill
        Action<int> enemySkill = (unitId) =>
        {
            // Each call adds one enemy skill row for the given unit: skill 100000, rate 100,
            // active.
            var enemySkills = new MasterEnemySkills.Param();
            enemySkills.id = -1;
            enemySkills.unit_id = unitId;
            enemySkills.status_id = -1;
            enemySkills.ability_type = 1;
            enemySkills.skill_id = 100000;
            enemySkills.rate = 100;
            enemySkills.is_active = 1;
            SingletonMonoBehaviour<MasterDataManager>.Instance.master_enemyskills.param.Add(enemySkills);
        };
        // The seven unit ids here are the same ones that received append-status rows above, so
        // each of those enemies gets the skill.
        enemySkill(11);
        enemySkill(21);
        enemySkill(31);
        enemySkill(41);
        enemySkill(51);
        enemySkill(61);
        enemySkill(172);

        // MasterWave
        var wparam = new MasterWave.Param();
        // Each of quests 1 and 2 gets three waves; only wave 3 of quest 2 is flagged as a boss
        // battle.
        wparam.id = -1;
        wparam.event_id = 1;
        wparam.world_id = 1;
        wparam.dungeon_id = 1;
        wparam.quest_id = 1;
        wparam.wave_id = 1;
        wparam.is_boss_battle = 0;
        SingletonMonoBehaviour<MasterDataManager>.Instance.master_wave.param.Add(wparam);
        wparam = new MasterWave.Param();
        wparam.id = -1;
        wparam.event_id = 1;
        wparam.world_id = 1;
        wparam.dungeon_id = 1;
        wparam.quest_id = 1;
        wparam.wave_id = 2;
        wparam.is_boss_battle = 0;
        SingletonMonoBehaviour<MasterDataManager>.Instance.master_wave.param.Add(wparam);
        wparam = new MasterWave.Param();
        wparam.id = -1;
        wparam.event_id = 1;
        wparam.world_id = 1;
        wparam.dungeon_id = 1;
        wparam.quest_id = 1;
        wparam.wave_id = 3;
        wparam.is_boss_battle = 0;
        SingletonMonoBehaviour<MasterDataManager>.Instance.master_wave.param.Add(wparam);

        wparam = new MasterWave.Param();
        wparam.id = -1;
        wparam.event_id = 1;
        wparam.world_id = 1;
        wparam.dungeon_id = 1;
        wparam.quest_id = 2;
        wparam.wave_id = 1;
        wparam.is_boss_battle = 0;
        SingletonMonoBehaviour<MasterDataManager>.Instance.master_wave.param.Add(wparam);
        wparam = new MasterWave.Param();
        wparam.id = -1;
        wparam.event_id = 1;
        wparam.world_id = 1;
        wparam.dungeon_id = 1;
        wparam.quest_id = 2;
        wparam.wave_id = 2;
        wparam.is_boss_battle = 0;
        SingletonMonoBehaviour<MasterDataManager>.Instance.master_wave.param.Add(wparam);
        wparam = new MasterWave.Param();
        wparam.id = -1;
        wparam.event_id = 1;
        wparam.world_id = 1;
        wparam.dungeon_id = 1;
        wparam.quest_id = 2;
        wparam.wave_id = 3;
        wparam.is_boss_battle = 1;
        SingletonMonoBehaviour<MasterDataManager>.Instance.master_wave.param.Add(wparam);

        // MasterBattleBgm
        var mbparam = new MasterBattleBgm.Param();
        // One BGM row for every wave of both quests, all with is_mute 1; waves 1 and 2 use "cave"
        // and wave 3 uses a different cue in each quest.
        mbparam.id = -1;
        mbparam.event_id = 1;
        mbparam.world_id = 1;
        mbparam.dungeon_id = 1;
        mbparam.quest_id = 1;
        mbparam.wave_id = 1;
        mbparam.cue_name = "cave";
        mbparam.is_mute = 1;
        SingletonMonoBehaviour<MasterDataManager>.Instance.master_battle_bgm.param.Add(mbparam);
        mbparam = new MasterBattleBgm.Param();
        mbparam.id = -1;
        mbparam.event_id = 1;
        mbparam.world_id = 1;
        mbparam.dungeon_id = 1;
        mbparam.quest_id = 1;
        mbparam.wave_id = 2;
        mbparam.cue_name = "cave";
        mbparam.is_mute = 1;
        SingletonMonoBehaviour<MasterDataManager>.Instance.master_battle_bgm.param.Add(mbparam);
        mbparam = new MasterBattleBgm.Param();
        mbparam.id = -1;
        mbparam.event_id = 1;
        mbparam.world_id = 1;
        mbparam.dungeon_id = 1;
        mbparam.quest_id = 1;
        mbparam.wave_id = 3;
        mbparam.cue_name = "boss02";
        mbparam.is_mute = 1;
        SingletonMonoBehaviour<MasterDataManager>.Instance.master_battle_bgm.param.Add(mbparam);

        mbparam = new MasterBattleBgm.Param();
        mbparam.id = -1;
        mbparam.event_id = 1;
        mbparam.world_id = 1;
        mbparam.dungeon_id = 1;
        mbparam.quest_id = 2;
        mbparam.wave_id = 1;
        mbparam.cue_name = "cave";
        mbparam.is_mute = 1;
        SingletonMonoBehaviour<MasterDataManager>.Instance.master_battle_bgm.param.Add(mbparam);
        mbparam = new MasterBattleBgm.Param();
        mbparam.id = -1;
        mbparam.event_id = 1;
        mbparam.world_id = 1;
        mbparam.dungeon_id = 1;
        mbparam.quest_id = 2;
        mbparam.wave_id = 2;
        mbparam.cue_name = "cave";
        mbparam.is_mute = 1;
        SingletonMonoBehaviour<MasterDataManager>.Instance.master_battle_bgm.param.Add(mbparam);
        mbparam = new MasterBattleBgm.Param();
        mbparam.id = -1;
        mbparam.event_id = 1;
        mbparam.world_id = 1;
        mbparam.dungeon_id = 1;
        mbparam.quest_id = 2;
        mbparam.wave_id = 3;
        mbparam.cue_name = "boss01";
        mbparam.is_mute = 1;
        SingletonMonoBehaviour<MasterDataManager>.Instance.master_battle_bgm.param.Add(mbparam);
    }

    public void ConstructTutorialBattleData()
    {
        // Progress Battle1 gives 1 and any other value gives 2, for example
        // TutorialData/tutorial_battle_2 for Battle2.
        int _tuts_no = gdm.tutorialProgress == TutorialProgress.Battle1 ? 1 : 2;
        string _tuts_battle_no = "TutorialData/tutorial_battle_" + _tuts_no.ToString();

        Debug.Log("<color=lime>ConstructTutorialBattleData</color> " + _tuts_battle_no);

        TextAsset _file = Resources.Load(_tuts_battle_no) as TextAsset;
        // The data comes from a bundled Resources text asset rather than a server response, parsed
        // with JsonUtility into the same response type.
        ResAppearEnemysAndItems _battleData = JsonUtility.FromJson<ResAppearEnemysAndItems>(_file.text);
        BattleSceneManager.Instance.dropItemData = _battleData.drop_item;

        BattleUnitManager.Instance.waveEnemysData = _battleData.enemies;

        // Wave items and wave enemies are built before the player and enemy unit data are created.
        BattleDropItemManager.Instance.ConstructWaveItems(_battleData.drop_item);
        BattleUnitManager.Instance.ConstructWaveEnemys(_battleData.enemies);
        BattleUnitManager.Instance.CreatePlayerUnitsData();
        BattleUnitManager.Instance.CreateEnemyUnitsData(false);
        // The steps after loading run in a fixed order: drop resources, then unit bundles, then UI
        // initialisation, skill construction and skill effect loading.
        BattleDropItemManager.Instance.LoadDropResource(() =>
        {
            BattleUnitManager.Instance.LoadUnitsBundle(() =>
            {
                BattleUIManager.Instance.Initialize();
                BattleSkillManager.Instance.ConstructSkills();
                BattleEffectManager.Instance.LoadSkillEffects();
            });
        });
    }


    /// <summary>
    /// 戦歴追加 (ダミー データ)
    /// </summary>
    public void SetBattle1ClearData()
    {
        // The whole progress list is replaced, so any earlier entries are dropped before the
        // single dummy record is added.
        gdm.progress.dataList = new Dictionary<int, EventProgressData>();
        var _progress = new EventProgressData();
        _progress.eventId = 1;
        _progress.eventProgressId = -1;
        // Key 1 holds event 1 with progress id -1, the same id as one of the rows injected by
        // AddTutorialEventProgressMasterData.
        gdm.progress.dataList.Add(1, _progress);

        gdm.isFromWorldBattle = true;
    }

    public void TutorialBattle1()
	{
        // Add Battle Results Exp
        gdm.user.data.experience = 10u;
        // Experience and gold are set outright, not added, so replaying this step always gives the
        // same totals.
        gdm.user.data.gold = 14L;

        UnitData _tmpUnitData = new UnitData();
        _tmpUnitData.ConstructSimpleData(11);
        // _lvCheck is what MathTotalExp(10) returns for a simple unit built from id 11. Example:
        // if it returned 500, unit 1 would end with 510 exp.
        int _lvCheck = _tmpUnitData.MathTotalExp(10);

        foreach (var _unitData in gdm.userUnit.units)
        {
            if (_unitData.uniqueId == 1)
            {
                _unitData.exp = (uint)(_lvCheck + 10);
            }
            else if (_unitData.uniqueId == 2 || _unitData.uniqueId == 3)
            {
                _unitData.exp = 10u;
            }
        }

        // Add curekit
        gdm.itemBox.AddItem(6, 1, 2);
        // The formation item list is refreshed after the item is added, and then slot 0 of both
        // the battle and normal formations is emptied.
        gdm.itemFormation.UpdateFormationItemList();

        gdm.itemFormation.battleFormation[0].uniqueId = 0;
        gdm.itemFormation.battleFormation[0].itemId = 0;
        gdm.itemFormation.battleFormation[0].count = 0;
        gdm.itemFormation.formation[0].uniqueId = 0;
        gdm.itemFormation.formation[0].itemId = 0;
        gdm.itemFormation.formation[0].count = 0;
    }

    public void TutorialBattle2()
    {
        // Add Battle Results Exp
        gdm.user.data.experience = 25u;
        // The fixed totals after the second battle replace the values set by TutorialBattle1.
        gdm.user.data.gold = 28L;

        UnitData _tmpUnitData = new UnitData();
        _tmpUnitData.ConstructSimpleData(11);
        int _lvCheck = _tmpUnitData.MathTotalExp(10);

        foreach (var _unitData in gdm.userUnit.units)
        {
            if (_unitData.uniqueId == 1)
            {
                // Unit 1 gets the same level-10 base as in TutorialBattle1 plus 25; units 2 and 3
                // are set to level 2 with 25 exp.
                _unitData.exp = (uint)(_lvCheck + 25);
            }
            else if (_unitData.uniqueId == 2 || _unitData.uniqueId == 3)
            {
                _unitData.lv = 2;
                _unitData.exp = 25u;
            }
        }

        // setの入ってる回復アイテムの個数を減らし、
        gdm.itemBox.DecreaseBattleItem(1, 2);
        // ボックスには戻す
        gdm.itemBox.AddItem(6, 1, 2);
        // After the battle item count is decreased, two AddItem calls put items back into the box.
        gdm.itemBox.AddItem(6, 4, 1);

        // The item placed in slot 0 of both formations holds gdm.cureAidCount as its count;
        // AddUser later sends the normal formation's slot 0 count as req.item.
        var _itemData = new ItemData();
        _itemData.count = gdm.cureAidCount;
        _itemData.desc = null;
        _itemData.editType = 1;
        _itemData.effectName = null;
        _itemData.formationId = 973u;
        _itemData.index = 0;
        _itemData.itemId = 1;
        _itemData.itemType = 6;
        _itemData.name = null;
        _itemData.no = 1;
        _itemData.price = 0;
        _itemData.rarity = 0;
        _itemData.set_limit_num = 50;
        _itemData.uniqueId = 0;
        _itemData.userId = 0u;
        gdm.itemFormation.battleFormation[0] = _itemData;
        gdm.itemFormation.formation[0] = _itemData;
    }

    /// <summary>
    /// 調合
    /// </summary>
    public void TutorialAlchemy()
	{
		// Two preparations are consumed before an item is added to the box.
		gdm.itemBox.DecreasePreparation(1, 1);
		gdm.itemBox.DecreasePreparation(13, 1);
        SingletonMonoBehaviour<GameDataManager>.Instance.itemBox.AddItem(6, 1, 1);
	}

    /// <summary>
    /// 魔石強化
    /// </summary>
    public void TutorialAcceStrength()
    {
        // Accessory 2 is removed, accessory 1 becomes the selected accessory, and it is raised to
        // level 5 with the total exp that MathTotalExp(5) returns.
        gdm.userAccessory.RemoveData(2);
        gdm.SelectAcce = gdm.userAccessory.GetAccessoryData(1);
        gdm.SelectAcce.UpdateStatus(5, gdm.SelectAcce.MathTotalExp(5), 5f);
    }
    /// <summary>
    /// 魔石進化
    /// </summary>
    public void TutorialAcceEvolution()
    {
        // Only the level cap and the evolution flag change; level and exp stay as they were.
        var _ad = gdm.userAccessory.GetAccessoryData(1);

        _ad.maxLv = 10;
        _ad.isEvo = true;
    }
    /// <summary>
    /// 魔石獣の加護
    /// </summary>
    public void TutorialAcceGear()
    {
        // A fixed response-shaped object supplies the sphere data and the learned ability strings,
        // and one item is then removed from the box.
        var _ras = new ResSphereAcce();
        _ras.status = 0;
        _ras.item_box = "9,3074009847,9,1,0";
        _ras.learn_accessory_ability = "1,1,3,11";
        _ras.sphere = "1,3074009847,1,1,10,1,265";

        gdm.accessorySphereData.UpdateSphereData(_ras.sphere);
        gdm.masteredAcceSkill.AddData(_ras.learn_accessory_ability);
        gdm.itemBox.DecreaseItem(9, 1, 1);
    }

    /// <summary>
	/// 料理
	/// </summary>
	public void TutorialUnitStrength()
	{
        //経験値が溜まる
        UnitData _ud = gdm.userUnit.GetUnitData(1);
        // An upgrade log is built for unit 1 from its current level to its max level; only
        // to_level, to_experience and to_trust_per (0) are passed to UpdateStatus.
        var _param = new ResUpgradeUnit();
        _param.status = 0;
        _param.log = new ResUpgradeUnit.Log();
        _param.log.unique_unit_id = _ud.uniqueId;
        _param.log.unit_id = _ud.unitId;
        _param.log.from_level = _ud.lv;
        _param.log.to_level = _ud.maxLv;

        _param.log.from_experience = _ud.exp;
        _param.log.to_experience = (uint)_ud.MathTotalExp(_ud.maxLv);
        _param.log.remain_required_by_next_unit_level = 0u;
        _param.log.achievement_rate_by_next_unit_level = 0u;
        _param.log.from_trust_per = 0f;
        _param.log.to_trust_per = 0f;
        _param.log.is_give_trust = 0;
        _param.log.bonus_scale = 3f;
        _param.log.trust = new ResUpgradeUnit.Trust();

        var data = _param;
        gdm.SelectUnit = _ud;
		gdm.SelectUnit.UpdateStatus(data.log.to_level, data.log.to_experience, data.log.to_trust_per);
	}

	/// <summary>
	/// 錬成
	/// </summary>
	public void TutorialUnitEvo()
	{
        // A fixed evolution response keeps unit 1's unique id but sets unit_id 12 at level 1 with
        // 0 exp, and then three kinds of evolution material are reduced.
        UnitData _ud = gdm.userUnit.GetUnitData(1);
        var _param = new ResEvolutionUnit();
        _param.status = 0;
        _param.unit = new ResAfterUnit();
        _param.unit.id = 1;
        _param.unit.user_id = 3074009847L;
        _param.unit.unique_id = _ud.uniqueId;
        _param.unit.unit_id = 12;
        _param.unit.level = 1;
        _param.unit.experience = 0u;
        _param.unit.current_trust_cost = 0f;
        _param.unit.lock_flag = 0;
        _param.unit.create_time = 0L;
        _param.unit.update_time = 0L;

        gdm.userUnit.EvolutionUnit(_param);
        SingletonMonoBehaviour<GameDataManager>.Instance.itemBox.DecreaseUnitEvoMaterialCnt(1, 3);
        SingletonMonoBehaviour<GameDataManager>.Instance.itemBox.DecreaseUnitEvoMaterialCnt(7, 1);
        SingletonMonoBehaviour<GameDataManager>.Instance.itemBox.DecreaseUnitEvoMaterialCnt(19, 1);
    }

	/// <summary>
	/// ジェム、きせき
	/// </summary>
	public void TutorialUnitGear()
	{
        // The unit version of TutorialAcceGear: a fixed sphere string and ability string update
        // the data, then one item is removed.
        var _ras = new ResSphereUnit();
        _ras.honor = "";
        _ras.item_box = "8,3074009847,8,1,0";
        _ras.learn_unit_ability = "1,1,12,2,48";
        _ras.sphere = "1,3074009847,1,3074009847,1,1,209";
        _ras.status = 0;

        gdm.sphereData.UpdateSphereData(_ras.sphere);
        gdm.masteredSkill.AddData(_ras.learn_unit_ability);
        gdm.itemBox.DecreaseItem(8, 1, 1);
	}

	public void TutorialUnitEquip()
	{
        // Accessory 1 and unit 1 are linked in both directions, and so are ability 1 and slot 0 of
        // unit 1; status is recalculated only after both links are set.
        var _acceData = gdm.userAccessory.GetAccessoryData(1);
        gdm.SelectUnit = gdm.userUnit.GetUnitData(1);
        _acceData.equipUnitId = gdm.SelectUnit.uniqueId;
        gdm.SelectUnit.equipAcceUniqueId = _acceData.uniqueId;
        gdm.SelectUnit.equipAcceId = _acceData.accessoryId;

        var _abilityData = gdm.abilityBox.GetData(1);
        gdm.SelectUnit.equipAbilityUniqueIds[0] = _abilityData.uniqueId;
        gdm.SelectUnit.equipAbilityIds[0] = _abilityData.skillId;
        gdm.SelectUnit.equipAbilityTypes[0] = _abilityData.type;
        gdm.SelectUnit.equipAbilityDatas[0] = _abilityData;
        _abilityData.equipUnitUniqueId = 1;

        gdm.SelectUnit.MathUpStatus(true);
        gdm.SelectUnit.isNewGet = false;
    }

	public void TutorialGacha()
	{
        // The unit id comes from GameDataManager, and AddData receives the extra arguments 99 and
        // true.
        int _unitId = SingletonMonoBehaviour<GameDataManager>.Instance.TutorialGachaUnitId;
        SingletonMonoBehaviour<GameDataManager>.Instance.userUnit.AddData(_unitId, 99, true);
    }
	
	public void OpenNamingWindow()
	{
        // The naming window stays open until the confirm dialog's OK closes it.
        NamingWindow.SetActive(true);
	}

    public void Destroy()
    {
        // Destroys the whole persistent GameObject, not just this component.
        Destroy(this.gameObject);
    }

    /// <summary>
    /// Guard against re-entry: set on each press and cleared when a rejection dialog closes, when
    /// the confirmation is cancelled, or when the registration request gets a response or an error.
    /// </summary>
    bool isBtnName = false;
    public void OnNameOkButton()
    {
        if (isBtnName)
            return;

        isBtnName = true;

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");

        // テキストトリム
        inputName.value = inputName.value.Trim();
        // The value is trimmed and written back first, so the checks and the confirmation text use
        // the trimmed name. Example: "  Alice  " becomes "Alice" (5 characters) and passes the
        // length check.
        string nickname = inputName.value;

        // Checks run in order: length over 10, then emoticons or tags, then empty or whitespace,
        // then NG words; the first failure shows its dialog and returns.
        if (nickname.Length > 10)
        {
            SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle("10文字以上入力されています。20文字以下で入力してください。", () =>
            {
                isBtnName = false;
            });
            return;
        }

        if (GameUtility.RegularIsEmoticons(nickname) || GameUtility.RegularIsTags(nickname))
        {
            SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle(GameUtility.invalidMes, () =>
            {
                isBtnName = false;
            });
            return;
        }
        else if (string.IsNullOrEmpty(nickname) || GameUtility.IsNullOrWhiteSpace(nickname))
        {
            SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle(GameUtility.voidNickNameMes, () =>
            {
                isBtnName = false;
            });
            return;
        }
        else if (SingletonMonoBehaviour<MasterDataManager>.Instance.IsNgWordCheck(nickname))
        {
            SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle(GameUtility.invalidMes, () =>
            {
                isBtnName = false;
            });
            return;
        }


        // OK hides the window, sets the update and connect flags and starts AddUser while the
        // guard stays set; Cancel only clears the guard.
        SingletonMonoBehaviour<DialogManager>.Instance.Open(inputName.value + "\nでよろしいですか?", () =>
        {
            // Closing the window here means the registration chain below runs without the naming
            // UI.
            NamingWindow.SetActive(false);
            gdm.isUpdateData = true;
            SingletonMonoBehaviour<NetworkManager>.Instance.isConnect = true;
            AddUser();

        }, () =>
        {
            isBtnName = false;
        });
    }

    private void AddUser()
    {
        // The request body is built inside the lambda each time PostConnect asks for it: nickname,
        // tutorial info, the count in item formation slot 0 and the Adjust advertising id.
        SingletonMonoBehaviour<NetworkManager>.Instance.PostConnect<AddUserRes>("regist/user/", () =>
        {
            var req = new ReqAddUser();
            req.nickname = inputName.value;
            req.tutorial = gdm.TutorialInfo;
            req.item = SingletonMonoBehaviour<GameDataManager>.Instance.itemFormation.formation[0].count;
            req.adid = com.adjust.sdk.Adjust.getAdid();
            return JsonUtility.ToJson(req);
        }, 
        (res) =>
        {
            isBtnName = false;
            // The status is tested as a flag with bitwise AND, so the new-user restriction is
            // detected even when other bits are also set.
            if ((NetworkErrorCheck.StatusCode.NewUserStint & (NetworkErrorCheck.StatusCode)res.status) != 0)
            {
                Debug.Log("statusCode = 新規ユーザー制限");
                SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle("新規ユーザー制限", () =>
                {
                });
            }
            else
            {
                // On success, the tutorial-end event is sent, progress is set to BasicTutorialEnd
                // and the server's user id is stored before any later request uses it.
                SingletonMonoBehaviour<GameDataManager>.Instance.UpdateAdjust(AdjustTokenType.TutorialEnd);

                gdm.tutorialProgress = TutorialProgress.BasicTutorialEnd;
                gdm.UserId = res.user_id;

                // チュートリアル後のコンテンツを登録させる
                gdm.progress.EntryEventProgress(() =>
                {
                    // Player info is requested only after event progress entry has finished.
                    GetUserInfo();
                });
            }
        },
        (ResStatus _error) =>
        {
            isBtnName = false;
        },
        () =>
        {
            // The last callback calls AddUser again, which rebuilds the request from the current
            // input.
            AddUser();
        });
    }

    /// <summary>
    /// ユーザー情報
    /// </summary>
    private void GetUserInfo()
    {
        // Uses the user id stored by AddUser; on success it builds the player info and moves on to
        // ConnectCheckAndRegist, errors are ignored, and the last callback repeats the request.
        SingletonMonoBehaviour<NetworkManager>.Instance.PostConnect<PlayerInfo>("player/info/", () =>
        {
            var req = new ReqPlayerInfo();
            req.user_id = gdm.UserId;
            req.is_msgp = 0;
            req.adid = com.adjust.sdk.Adjust.getAdid();
            return JsonUtility.ToJson(req);
        },
        (res) =>
        {
            gdm.ConstructionPlayerInfo(res);
            ConnectCheckAndRegist();
        },
        (ResStatus _error) =>
        {
        },
        () =>
        {
            GetUserInfo();
        });
    }

    /// <summary>
    /// デバイストークン送信
    /// </summary>
    private void ConnectCheckAndRegist()
    {
        // After the server check succeeds, device-token registration runs, and only its completion
        // clears the tutorial state and loads the Load scene.
        SingletonMonoBehaviour<NetworkManager>.Instance.PostConnect("player/check_and_regist/", () =>
        {
            var form = new ReqUserId();
            form.user_id = gdm.UserId;
            return JsonUtility.ToJson(form);
        },
        (_res) =>
        {
            SingletonMonoBehaviour<NotificationsManager>.Instance.RegistDeviceToken(() =>
            {
                // Progress is set to BasicTutorialEnd again, together with the flags and resets
                // that the Load scene starts from.
                SingletonMonoBehaviour<GameDataManager>.Instance.tutorialProgress = TutorialProgress.BasicTutorialEnd;
                SingletonMonoBehaviour<GameDataManager>.Instance.isOpning = true;
                SingletonMonoBehaviour<GameDataManager>.Instance.loadBtlFriends = null;
                CommonHide();
                DialogEnable(false);
                SingletonMonoBehaviour<HeaderFooterManager>.Instance.BackButtonCallbackReset();
                SceneControl.callback = null;
                // The scene-load callback is cleared just before loading so nothing queued earlier
                // runs on arrival.
                SceneControl.Load(SceneType.Load);
            });
        },
        (_error) =>
        {
        },
        () =>
        {
            ConnectCheckAndRegist();
        });
    }

    /// <summary>
    /// Tutorialフラグ取得処理
    /// </summary>
    /// <param name="statuType">チュートリアルステータス</param>
    /// <param name="_callback">コールバック</param>
    public void ConnectTutorialStatus(TutorialStatusType statuType, Action _callback)
    {
        // The status type is sent as its integer value together with the stored user id.
        SingletonMonoBehaviour<NetworkManager>.Instance.PostConnect<ResTutorialStatus>("player/tutorial_status/", () =>
        {
            var req = new ReqTutorialStatus();
            req.user_id = SingletonMonoBehaviour<GameDataManager>.Instance.UserId;
            req.tutorial_status = (int)statuType;
            return JsonUtility.ToJson(req);
        },
        (_res) =>
        {
            Debug.Log("[api tutorial_status response] res.tutorial_status is " + _res.tutorial_status);
            // The server's status is stored before SetTutorialStatus runs, and only after that is
            // the caller's callback invoked.
            SingletonMonoBehaviour<GameDataManager>.Instance.user.data.tutorial_status = _res.tutorial_status;
            SingletonMonoBehaviour<GameDataManager>.Instance.SetTutorialStatus();
            if (_callback != null)
            {
                _callback();
            }
        },
        (_error) =>
        {
            // The callback also runs on error, so the caller continues whether or not the status
            // was updated.
            if (_callback != null)
            {
                _callback();
            }
        },
        () =>
        {
        });
    }
}
