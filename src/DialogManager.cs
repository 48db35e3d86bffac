/*
 * Opens the game's dialogs by loading a prefab from a Resources path, instantiating it at the
 * origin with identity rotation and unit scale, fetching the dialog component on it, and handing
 * that component its text, options and callbacks through a Set call. Every Open method then asks
 * Unity to unload unused assets and destroys the GameObject that this manager sits on. The manager
 * itself keeps no state about the dialogs it opens. Only Open hands the caller the new dialog
 * object; the others return nothing.
 */
using UnityEngine;

public class DialogManager : SingletonMonoBehaviour<DialogManager> {

    //通常ダイアログの生成パス名
    private const string DialogPath = "Dialog/DialogNormal";
    //アイテムダイアログの生成パス名
    private const string DialogItemPath = "Dialog/DialogItem";
    //必殺技④取得案内ダイアログの生成パス名
    private const string GuidelinePath = "Dialog/DialogGuideline";
    //利用規約・プライバシーポリシーダイアログの生成パス名
    private const string TermsOfServicePath = "Dialog/DialogTermsOfService";
    //インフォメーションダイアログの生成パス名
    private const string InfoDialogPath = "Dialog/InfoDialog";
    //インフォメーションWebダイアログの生成パス名
    private const string InfoWebDialogPath = "Dialog/InfoWebDialog";
    //インフォメーションWebダイアログ（オリジナル）の生成パス名
    private const string InfoOriginalWebDialogPath = "Dialog/InfoOriginalWebDialog";
    //ミッション 離脱確認ダイアログ
    private const string MissionGiveUp = "Dialog/DialogMissionGiveUp";
    //ミッション 離脱完了ダイアログ
    private const string MissionGiveUpEnd = "Dialog/DialogMissionGiveUpEnd";
    //ミッション 取得演出
    private const string MissionItemGet = "Dialog/DialogMissionItemGet";
    //インフォメーション   
	private const string DialogInfoPath = "Dialog/DialogInfo";
	//ライブラリポップアップ
	private const string DialogLibraryPopup = "Dialog/DialogLibraryPopup";
    //ショップ購入確認ウインドウ
    private const string DialogPurchaseWindow = "Dialog/ShopPurchaseWindow";

    // Use this for initialization
    void Awake()
    {
        // Compares this component with the Instance reported by SingletonMonoBehaviour, so a
        // duplicate manager removes itself in Awake, before it can open anything.
        if (this != SingletonMonoBehaviour<DialogManager>.Instance)
        {
            // Destroy(this) removes only this component, so the duplicate's GameObject and any
            // other components on it stay in the scene.
            Destroy(this);
            return;
        }
    }

    void Start () {
	
	}
	
	void Update () {
	
	}

    /// <summary>
    /// 通常ダイアログ生成
    /// </summary>
    /// <param name="_mes">メッセージ</param>
    /// <param name="_okCallback">OKCallback</param>
    public GameObject Open(string _mes, System.Action _okCallback, System.Action _cancelCallback)
    {
		// Resources.Load returns null for a path with no asset, and Instantiate then throws. The
		// "as GameObject" cast gives null if the asset is not a GameObject, and obj.transform then
		// throws.
		GameObject obj = Instantiate(Resources.Load(DialogPath), Vector3.zero, Quaternion.identity) as GameObject;
		// Instantiate keeps the prefab's own scale, so this sets it to (1,1,1) explicitly.
		obj.transform.localScale = Vector3.one;
        Dialog dialog = obj.GetComponent<Dialog>();
        // If the prefab has no Dialog component, GetComponent returns null and this call throws a
        // NullReferenceException.
        dialog.Set(_mes, _okCallback, _cancelCallback);
        // UnloadUnusedAssets runs asynchronously and is not awaited here. The prefab just loaded
        // is still referenced by obj, so it is not unloaded.
        Resources.UnloadUnusedAssets();
        // Destroys the manager's own GameObject, not the dialog. Unity defers this until the end
        // of the frame, so the return below still runs.
        Destroy(gameObject);
		// The caller gets the instantiated dialog, for example to close or inspect it later.
		return obj;
    }

    public void OpenSingle(string _mes, System.Action _callback)
    {
        GameObject obj = Instantiate(Resources.Load(DialogPath), Vector3.zero, Quaternion.identity) as GameObject;
        obj.transform.localScale = Vector3.one;
        Dialog dialog = obj.GetComponent<Dialog>();
        // Same prefab as Open, but SetSingle takes one callback in place of the separate OK and
        // cancel callbacks.
        dialog.SetSingle(_mes, _callback);
        Resources.UnloadUnusedAssets();
        Destroy(gameObject);
    }

    /// <summary>
    /// アイテムダイアログ生成
    /// </summary>
    /// <param name="_title">タイトル</param>
    /// <param name="_mes">メッセージ</param>
    /// <param name="_btn">ボタン</param>
    /// <param name="_callback">ボタンCallback</param>
    public void OpenItem(string _title, string _mes, string _btn, System.Action _callback)
    {
        GameObject obj = Instantiate(Resources.Load(DialogItemPath), Vector3.zero, Quaternion.identity) as GameObject;
        obj.transform.localScale = Vector3.one;
        DialogItem dialog = obj.GetComponent<DialogItem>();
        // The title, message and button label are passed straight through, and DialogItem decides
        // how they are shown.
        dialog.Set(_title, _mes, _btn, _callback);
        Resources.UnloadUnusedAssets();
        Destroy(gameObject);
    }

    /// <summary>
    /// 必殺技④獲得案内ダイアログ生成
    /// </summary>
    /// <param name="_okCallback">OKCallback</param>
    /// <param name="_cancelCallback">NGCallback</param>
    public void OpenGuideline(System.Action _okCallback, System.Action _cancelCallback)
    {
        GameObject obj = Instantiate(Resources.Load(GuidelinePath), Vector3.zero, Quaternion.identity) as GameObject;
        obj.transform.localScale = Vector3.one;
        DialogGuideline dialog = obj.GetComponent<DialogGuideline>();
        dialog.Set(_okCallback, _cancelCallback);
        Resources.UnloadUnusedAssets();
        Destroy(gameObject);
    }

    /// <summary>
    /// 利用規約・プライバシーダイアログ生成
    /// </summary>
    /// <param name="_okCallback">同意する時のCallback</param>
    /// <param name="_cancelCallback">同意しない時のCallback</param>
    public void OpenTermsOfService(System.Action _okCallback, System.Action _cancelCallback)
    {
        GameObject obj = Instantiate(Resources.Load(TermsOfServicePath), Vector3.zero, Quaternion.identity) as GameObject;
        obj.transform.localScale = Vector3.one;
        DialogTermsOfService dialog = obj.GetComponent<DialogTermsOfService>();
        dialog.Set(_okCallback, _cancelCallback);
        Resources.UnloadUnusedAssets();
        Destroy(gameObject);
    }

    /// <summary>
    /// インフォメーションダイアログ生成
    /// </summary>
    /// <param name="_type">開くタイプ</param>
    /// <param name="_message">表示メッセージ</param>
    public void OpenInfo(InfoType _type, string _message, System.Action _callback)
    {
        GameObject obj = Instantiate(Resources.Load(InfoDialogPath), Vector3.zero, Quaternion.identity) as GameObject;
        obj.transform.localScale = Vector3.one;
        InfomationDialog dialog = obj.GetComponent<InfomationDialog>();
        dialog.Set(_type, _message, _callback);
        Resources.UnloadUnusedAssets();
        Destroy(gameObject);
    }

    /// <summary>
    /// インフォメーションWEBダイアログ生成
    /// </summary>
    /// <param name="_type">開くタイプ</param>
    /// <param name="_url">開くURL</param>
    public void OpenInfoWeb(InfoType _type, string _url, System.Action _callback)
    {
        // The Information type goes to the separate original web dialog. Every other InfoType
        // value falls to the else branch.
        if (_type == InfoType.Information) 
        {
            GameObject obj = Instantiate(Resources.Load(InfoOriginalWebDialogPath), Vector3.zero, Quaternion.identity) as GameObject;
            obj.transform.localScale = Vector3.one;
            InfoOriginalWebDialog dialog = obj.GetComponent<InfoOriginalWebDialog>();
            // This dialog is told only the URL and callback, not the type.
            dialog.Set(_url, _callback);
            Resources.UnloadUnusedAssets();
            Destroy(gameObject);
        } 
        else
        {
            GameObject obj = Instantiate(Resources.Load(InfoWebDialogPath), Vector3.zero, Quaternion.identity) as GameObject;
            obj.transform.localScale = Vector3.one;
            InfomationWebDialog dialog = obj.GetComponent<InfomationWebDialog>();
            // Unlike the Information branch, the type is passed on, so InfomationWebDialog can
            // tell the remaining types apart.
            dialog.Set(_type, _url, _callback);
            Resources.UnloadUnusedAssets();
            Destroy(gameObject);
        }
    }

    //ミッション 離脱確認ダイアログ生成
    public void OpenMissionGiveUp()
    {
        GameObject obj = Instantiate(Resources.Load(MissionGiveUp), Vector3.zero, Quaternion.identity) as GameObject;
        obj.transform.localScale = Vector3.one;
        DialogMissionGiveUp dialog = obj.GetComponent<DialogMissionGiveUp>();
        // The mission dialogs take no arguments, so anything they show or do comes from the prefab
        // and its component.
        dialog.Set();
        Resources.UnloadUnusedAssets();
        Destroy(gameObject);
    }

    //ミッション 離脱完了ダイアログ生成
    public void OpenMissionGiveUpEnd()
    {
        GameObject obj = Instantiate(Resources.Load(MissionGiveUpEnd), Vector3.zero, Quaternion.identity) as GameObject;
        obj.transform.localScale = Vector3.one;
        DialogMissionGiveUpEnd dialog = obj.GetComponent<DialogMissionGiveUpEnd>();
        dialog.Set();
        Resources.UnloadUnusedAssets();
        Destroy(gameObject);
    }

    //ミッション 取得演出
    public void OpenMissionItemGet()
    {
        GameObject obj = Instantiate(Resources.Load(MissionItemGet), Vector3.zero, Quaternion.identity) as GameObject;
        obj.transform.localScale = Vector3.one;
        DialogMissionItemGet dialog = obj.GetComponent<DialogMissionItemGet>();
        dialog.Set();
        Resources.UnloadUnusedAssets();
        Destroy(gameObject);
    }

    /// <summary>
    /// This overload of OpenInfo takes no InfoType and loads the DialogInfo prefab, not InfoDialog,
    /// so the two overloads show different dialogs.
    /// </summary>
    public void OpenInfo(string _mes, System.Action _endCallback)
    {
		GameObject obj = Instantiate(Resources.Load(DialogInfoPath), Vector3.zero, Quaternion.identity) as GameObject;
		obj.transform.localScale = Vector3.one;
        DialogInfo dialog = obj.GetComponent<DialogInfo>();
        dialog.Set(_mes, _endCallback);
        Resources.UnloadUnusedAssets();
        Destroy(gameObject);
    }

	/// <summary>
	/// The callback defaults to null and count to 0, so callers can pass only type and id.
	/// </summary>
	public void OpenLibraryPopup(int type, int id, System.Action _callback = null, int count = 0)
	{
		GameObject obj = Instantiate(Resources.Load(DialogLibraryPopup), Vector3.zero, Quaternion.identity) as GameObject;
		obj.transform.localScale = Vector3.one;
		DialogLibraryPopup dialog = obj.GetComponent<DialogLibraryPopup>();
		// type, id, callback and count go to DialogLibraryPopup unchanged. Any checking of their
		// ranges happens there.
		dialog.Set(type, id, _callback, count);
		Resources.UnloadUnusedAssets();
		Destroy(gameObject);
	}

    public void OpenShopPurchaseWindow(System.Action _buyCallback, System.Action _closeCallback)
    {
        GameObject obj = Instantiate(Resources.Load(DialogPurchaseWindow), Vector3.zero, Quaternion.identity) as GameObject;
        obj.transform.localScale = Vector3.one;
        // Activates the instance explicitly, so it is active even if the prefab is saved inactive.
        obj.SetActive(true);
        ShopPurchaseWindow win = obj.GetComponent<ShopPurchaseWindow>();
        // Show runs before the buy and close callbacks are assigned, so the callback fields are
        // set only after Show returns.
        win.Show();
        win.buy_callback = _buyCallback;
        win.close_callback = _closeCallback;
        Resources.UnloadUnusedAssets();
        // As in every other Open method, the manager's GameObject is destroyed once the window has
        // been created and wired up.
        Destroy(gameObject);
    }
}
