/*
 * Shows a dialog for entering a user ID and a transfer code, checks the input, then sends it to
 * "authenticate/change/execute/" to take over that account. Show resets the fields and plays an
 * opening scale tween. OnBtnEntry checks the input, saves a freshly generated UUID, connects to
 * the host and then runs AuthenticateChangeExecute. A successful response replaces the local data
 * with the server's user ID and tokens, hides the window and calls execute_callback. The isBtn
 * flag blocks repeated taps until a dialog closes, a request fails or the request succeeds.
 */
using System;
using UnityEngine;

public class AuthenticateInputWindow : MonoBehaviour
{
    public GameObject dialogObj;
    public UIInput inputUserId;
    public UIInput inputCode;

    public Action execute_callback;
    public Action cancel_callback;

    /// <summary>
    /// True while a press is being handled; the button handlers return at once while it is set, so
    /// a second tap during a dialog or request is ignored.
    /// </summary>
    bool isBtn;

    void Start()
    {
    }

    void Update()
    {

    }

    public void Show()
    {
        this.isBtn = false;

        this.gameObject.SetActive(true);
        // Flattens the dialog to zero height so the 0.1 s tween to Vector3.one plays as an opening
        // animation; the tween component is destroyed when it finishes.
        dialogObj.transform.localScale = new Vector3(1, 0, 1);
        TweenScale ts = TweenScale.Begin(dialogObj, 0.1f, Vector3.one);
        EventDelegate.Set(ts.onFinished, () => { GameObject.Destroy(ts); });
        // Cleared on every Show so input from an earlier attempt does not carry over.
        inputUserId.value = string.Empty;
        inputCode.value = string.Empty;
    }

    public void OnBtnEntry()
    {
        if (this.isBtn) return;
        this.isBtn = true;

        SoundManager.Instance.PlaySE("button_nomal");

        string userId = this.inputUserId.value;
        string code = this.inputCode.value;
        // Checks run in order: empty ID, empty code, numeric ID, code characters; each failure
        // opens a one-button dialog whose close callback clears isBtn so the user can retry.
        if (string.IsNullOrEmpty(userId))
        {
            DialogManager.Instance.OpenSingle("IDが入力されていません。", () => this.isBtn = false);
            return;
        }

        if (string.IsNullOrEmpty(code))
        {
            DialogManager.Instance.OpenSingle("引き継ぎコードが入力されていません。", () => this.isBtn = false);
            return;
        }

        // The ID must be at most 10 digits and fit in a uint, because it is later read with
        // uint.Parse.
        uint parsedUserId;
        // Example: "12345" passes; "12345678901" fails on length; "4294967296" has 10 digits but
        // is above uint.MaxValue, so TryParse fails.
        if (userId.Length > 10 || !GameUtility.RegularIsNumbers(userId) || !uint.TryParse(userId, out parsedUserId))
        {
            DialogManager.Instance.OpenSingle("IDは数字で入力してください", () => this.isBtn = false);
            return;
        }

        if (!GameUtility.RegularIsEnCharacters(code))
        {
            DialogManager.Instance.OpenSingle(GameUtility.invalidMes, () => this.isBtn = false);
            return;
        }

        // UUIDを適当に生成
        GameDataManager gdm = GameDataManager.Instance;
        // Removing the hyphens leaves 32 hex characters; the UUID is saved before the request
        // because AuthenticateChangeExecute sends gdm.UUID as guid.
        var guid = Guid.NewGuid();
        string uuidStr = guid.ToString().Replace("-", string.Empty);
        gdm.UUID = uuidStr;
        gdm.Save();

        // If the connection fails, only isBtn is cleared; on success the request runs, and its
        // success path clears isBtn, hides the window and calls execute_callback if it is set.
        NetworkManager.Instance.ConnectTargetHost(() => { AuthenticateChangeExecute(() => { this.isBtn = false; this.gameObject.SetActive(false); if (this.execute_callback != null) this.execute_callback(); }); }, () => { this.isBtn = false; });
    }

    public void OnBtnCancel()
    {
        if (this.isBtn) return;
        this.isBtn = true;
        SoundManager.Instance.PlaySE("button_back");

        // Collapses the dialog to zero height, and only after the tween finishes deactivates it
        // and calls cancel_callback; isBtn stays set until Show resets it.
        TweenScale ts = TweenScale.Begin(dialogObj, 0.1f, new Vector3(1, 0, 1));
        EventDelegate.Set(ts.onFinished, () => { this.gameObject.SetActive(false); if (this.cancel_callback != null) this.cancel_callback(); });
    }

    public void OnBtnInfo()
    {
        if (this.isBtn) return;
        this.isBtn = true;
        this.isBtn = false;
    }

    /// <summary>
    /// Reads both fields when called; PostConnect gets a body builder, a success handler, an error
    /// handler and a retry action that calls this method again with the same callback.
    /// </summary>
    void AuthenticateChangeExecute(Action callback = null)
    {
        string userId = this.inputUserId.value;
        string code = this.inputCode.value;
        // ベースパラメータ取得
        GameDataManager gdm = GameDataManager.Instance;
        NetworkManager.Instance.PostConnect<ResAuthenticateChangeExecute>("authenticate/change/execute/", () => {
            ReqAuthenticateChangeExecute param = new ReqAuthenticateChangeExecute();
            param.user_id = uint.Parse(userId);
            param.code = code;
            param.guid = gdm.UUID;

            // デバイストークン取得
            string deviceToken = PlayerPrefs.GetString("PROPERTY_DEVICE_TOKEN");
            param.device_token = deviceToken;
            return JsonUtility.ToJson(param);
        }, (res) => {
            // The UUID is kept in a local before ClearAllData and Load and written back
            // afterwards, so the UUID just sent to the server survives the reset; the server's
            // user ID and tokens then replace the local credentials.
            string uuid = gdm.UUID;
            gdm.ClearAllData();
            gdm.UserDataClear();
            gdm.Load();
            gdm.UserId = res.user_id;
            gdm.UUID = uuid;
            gdm.Token = res.token;
            gdm.RefreshToken = res.refresh_token;
            gdm.Save();


            callback();
        }, (_error) => {
            this.isBtn = false;
            // Only error code 102 shows a message; for other errors the handler just clears isBtn.
            if (_error.error.code == 102)
            {
                DialogManager.Instance.OpenSingle("引き継ぎに失敗しました。\n正しいIDとコードを入力してください。", () => { });
            }

            return;
        }, () => { AuthenticateChangeExecute(callback); });
    }

    /// <summary>
    /// Serialized with JsonUtility, so the field names become the JSON keys of the request body.
    /// </summary>
    public class ReqAuthenticateChangeExecute
    {
        public uint user_id;
        public string code;
        public string guid;
        public string device_token;
    }

    // Response
    public class ResAuthenticateChangeExecute
    {
        public int status;
        public uint user_id;
        public string token;
        public string refresh_token;
    }
}
