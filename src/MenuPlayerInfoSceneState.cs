/*
 * Shows the player's profile (level, nickname, comment, user ID and arena class rank) and the
 * leader unit's stats, and lets the player edit the nickname or the comment in two dialogs. Awake
 * caches GameDataManager and registers the header back button. Start fills both panels from that
 * data and then fades the screen in. Typed text moves from the UIInput fields into player_name and
 * player_comment; ChgName or ChgCommnet validates it, and after a confirm dialog both values are
 * posted in one request. Only a successful response copies the new values into the labels, the
 * *_origin fields and GameDataManager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// メニュー プレイヤー情報シーン管理クラス
/// </summary>
public class MenuPlayerInfoSceneState: MonoBehaviour {
    
	[Header("----- プレイヤー情報 -----")]
	public UILabel lblPlayerLv;
	public UILabel lblPlayerName;
    public UILabel lblPlayerId;
    public UILabel lblPlayerComment;
    // クラス戦績ハイスコアのRank順は 一番したが上にあるのが上位 => (class_rank - 1)を行えば合う
    public List<UILabel> lblRanks;

	[Header("----- リーダーユニット情報 -----")]
    public UITexture imgUnit;
    public UISprite imgElement;
	public UILabel   lblUnitNo;
	public UILabel   lblUnitName;
	public UILabel   lblType;
	public UIGrid    starGrid;
	public GameObject[] stars;
	public UILabel   lblLvValue;
	public UILabel   lblMaxLvValue;
	public UILabel   lblHpValue;
	public UILabel   lblSpValue;
	public UILabel   lblAtkValue;
	public UILabel   lblDefValue;
	public UILabel   lblMgiValue;
	public UILabel   lblSpdValue;


	[Header("----- コメント -----")]
    public UILabel lblName;
    public UILabel lblComment;
	public UIInput inputName;
	public UIInput inputComment;
    /// <summary>
    /// Set in Awake; SetPlayerInfo and SetLeaderUnitInfo read through it from Start, so they depend
    /// on Awake having run first.
    /// </summary>
    private GameDataManager gdm = null;
    /// <summary>
    /// Indexed with unitType minus one, so unitType 1 maps to the first name and only values 1 to 3
    /// are in range.
    /// </summary>
    readonly string[] typeNames = new string[]{"ちび","魔獣","魔人"};

    /// <summary>
    /// Working values: the change methods validate these, and ConnectPlayerInfoUpdate sends both of
    /// them in every request.
    /// </summary>
    private string player_name = string.Empty;
    private string player_comment = string.Empty;

    /// <summary>
    /// Last confirmed values, from load or from a successful update. Opening a dialog resets its
    /// input to these, and each change method restores the field it is not editing from them, so
    /// one request changes only one field.
    /// </summary>
    private string player_name_origin = string.Empty;
    private string player_comment_origin = string.Empty;

    /// <summary>
    /// Scratch buffer for OnUpdataeCommnet.
    /// </summary>
    string commentTmp = string.Empty;
    [Header("----- ダイアログ-----")]
    public GameObject dialogChgName;
    public GameObject dialogChgComment;

    public Fade fade;

    void Awake(){
        SingletonMonoBehaviour<HeaderFooterManager>.Instance.SetBackButton(BackButton);
        gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
    }
    void Start() {
        SetPlayerInfo();
        SetLeaderUnitInfo();
        StartCoroutine (IE_WaitToShowStartAnim ());
    }
    void Update() {
        
    }

    IEnumerator IE_WaitToShowStartAnim (){
        fade.SetFadeAlpha (1.0f);
        yield return new WaitForSeconds (0.05f);
        fade.FadeIn (0.35f);
    }

    /// <summary>
    /// プレイヤー情報をセットする
    /// </summary>
    void SetPlayerInfo () {
        
        lblPlayerLv.text = "Lv."+gdm.user.data.level;
        player_name = gdm.user.data.nickname;
        lblPlayerName.text = player_name;
        player_name_origin = player_name;
        player_comment = gdm.user.data.comment;
        lblPlayerComment.text = player_comment;
        player_comment_origin = player_comment;
        lblPlayerId.text = gdm.user.data.user_id.ToString();
        // Every rank label is hidden first, so exactly one stays visible after the next line.
        foreach(var lbl in lblRanks){
            lbl.gameObject.SetActive(false);
        }
        // classRank is 1-based. For example, classRank 3 shows lblRanks[2]. A rank of 0, or one
        // above the list count, is out of range.
        lblRanks[(gdm.arena.status.classRank-1)].gameObject.SetActive(true);
        // Both the value and the visible label are set, so the input shows the current text before
        // the player touches it.
        inputName.value = player_name;
        inputName.label.text = player_name;

        inputComment.value = player_comment;
        inputComment.label.text = player_comment;
    }
    /// <summary>
    /// リーダーに設定しているユニットの情報をセットする
    /// </summary>
    void SetLeaderUnitInfo () {
        // Takes the values of formation entry 1 and relies on the first of them being the leader.
        // An empty formation fails at tmp[0].
        List<FormationData> tmp = gdm.unitFormation.normalFormation[1].Values.ToList<FormationData>();
        FormationData fotmationData = new FormationData();
        fotmationData = tmp [0];//リーダーユニット情報（formationの序列は0）
        UnitData unitData = SingletonMonoBehaviour<GameDataManager>.Instance.userUnit.GetUnitData(fotmationData.unique_unit_id);
    
        // The image is cleared and made fully transparent until the bundle load finishes. If the
        // load fails, the image stays invisible and only a log line is written.
        imgUnit.mainTexture = null;
		imgUnit.alpha = 0.0f;
		string path = AssetBundlePath.GetUnitPath (unitData.unitId);
		AssetBundleManager.Instance.LoadAssetBundle (path, (bool _isSuccess, string _error) => {
			if (_isSuccess) {
				imgUnit.alpha = 1.0f;
				imgUnit.mainTexture = AssetBundleManager.Instance.GetAsset<Texture> (path, "image_full");
			} else {
				Debug.Log ("ロード失敗 : " + _error);
			}
		});

        // The sprite name is built from the element value; for example, element 2 gives
        // "element_2".
        imgElement.spriteName = "element_" + unitData.element; 
        lblUnitNo.text = "No." + unitData.unitId;

        lblUnitName.text = unitData.name;

        lblType.text = typeNames[(int)unitData.unitType-1];

        //星の数　max_rarity固定
		for(int i = 0; i < unitData.max_rarity; i++) {
			// The first max_rarity stars are shown. Of those, the first rare ones are filled and
			// the rest use the back sprite. For example, rare 3 with max_rarity 5 gives three
			// filled and two empty stars. max_rarity must not exceed stars.Length.
			var starObj = stars[i];
			starObj.SetActive (true);
            if (i < unitData.rare) {
				starObj.GetComponent<UISprite> ().spriteName = "chr_rarity_star";
            } else {
				starObj.GetComponent<UISprite> ().spriteName = "chr_rarity_star_back";
            }
		}

		// The remaining stars past max_rarity are hidden.
		for(int i = unitData.max_rarity; i < stars.Length; i++) {
			var starObj = stars[i];
			starObj.SetActive (false);
		}
		// Asks the grid to lay out again, so only the active stars are packed together.
		starGrid.repositionNow = true;

        lblLvValue.text   = unitData.lv.ToString();
        lblMaxLvValue.text = "/" + unitData.maxLv.ToString();
        lblHpValue.text    = unitData.Hp.ToString();
        lblSpValue.text    = unitData.Sp.ToString();
        lblAtkValue.text   = unitData.Power.ToString();
        lblDefValue.text   = unitData.Defence.ToString();
        lblMgiValue.text   = unitData.Intelligence.ToString();
        lblSpdValue.text   = unitData.Speed.ToString();
    }

    /// <summary>
    /// ヘッダーの戻るボタン（トップに戻る)
    /// </summary>
    public void BackButton () {
        // Fades out over 0.35 s and loads the menu scene only once the fade has finished.
        fade.FadeOut(0.35f, () => {
            SceneControl.Load(SceneType.Menu, true);
        });
    }

    /// <summary>
    /// Input Nameの値を保持
    /// </summary>
    public void OnSubmitName () {
        UnityEngine.Debug.Log("I typed: " + inputName.value);
        // ChgName also calls this method, so the name that gets validated is whatever the input
        // holds when the change button is pressed.
        player_name = inputName.value;
    }
    /// <summary>
    /// Input Commentの値を保持
    /// </summary>
    public void OnSubmitComment () {
        UnityEngine.Debug.Log("I typed: " + inputComment.value);
        player_comment = inputComment.value;
    }
        
    /// <summary>
    /// 編集中のinputCommentの値を監視
    /// </summary>
    public void OnUpdataeCommnet(){
        commentTmp = inputComment.value;
        // Removes carriage returns and line feeds while the player is editing, so the comment
        // stays on one line; for example, "ab\ncd" becomes "abcd".
        commentTmp = commentTmp.Replace("\r", string.Empty).Replace("\n", string.Empty);
        inputComment.value = commentTmp;
    }

    /// <summary>
    /// Input Name編集ダイアログを開く
    /// </summary>
    public void OpenDialogName () {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE ("button_nomal");
        // Discards any unconfirmed edit by reloading the last confirmed nickname before the dialog
        // is shown.
        inputName.value = player_name_origin;
        dialogChgName.SetActive (true);
    }
    /// <summary>
    /// Input Name編集ダイアログを 閉じる
    /// </summary>
    public void CloseDialogName () {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE ("button_back");
        dialogChgName.SetActive (false);
    }

    /// <summary>
    /// Input Comment編集ダイアログを開く
    /// </summary>
    public void OpenDialogCommnet () {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE ("button_nomal");
        inputComment.value = player_comment_origin;
        dialogChgComment.SetActive (true);
    }
    /// <summary>
    /// Input Comment編集ダイアログを 閉じる
    /// </summary>
    public void CloseDialogCommnet () {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE ("button_back");
        dialogChgComment.SetActive (false);
    }


    /// <summary>
    /// Input Name プレイヤー情報変更ボタン
    /// </summary>
    public void ChgName () {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE ("button_nomal");
        // Pulls the typed nickname into player_name, then resets the comment to its confirmed
        // value, so the request changes only the nickname.
        OnSubmitName ();
        player_comment = player_comment_origin;
        // The name is trimmed before the length check, so surrounding spaces don't count toward
        // the limit. The trimmed text is also written back into the input.
        player_name = player_name.Trim();
        inputName.value = player_name;
        // Up to 10 characters are accepted. The checks run in this order: length, emoticons or
        // tags, empty or whitespace, NG words. The first one that fails shows its message and
        // stops, and only input that passes all of them reaches the confirm dialog.
        if (player_name.Length > 10) {
            SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle ("10文字以上入力されています。10文字以下で入力してください。", () => {});
            return;
        }
        if (GameUtility.RegularIsEmoticons (player_name) || GameUtility.RegularIsTags (player_name)) {
            SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle (GameUtility.invalidMes, () => {});
            return;
        } else if (string.IsNullOrEmpty (player_name) || GameUtility.IsNullOrWhiteSpace (player_name)) {
            SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle (GameUtility.voidMes, () => {});
            return;
        } else if (SingletonMonoBehaviour<MasterDataManager>.Instance.IsNgWordCheck (player_name)) {
            SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle (GameUtility.invalidMes, () => {});
            return;
        } else {
            OnBtnPlayeraInfoChange ("ユーザー情報を変更しますか?\nニックネーム：" + player_name);
        }
    }

    /// <summary>
    /// Input Comment プレイヤー情報変更ボタン
    /// </summary>
    public void ChgCommnet () {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE ("button_nomal");
        OnSubmitComment ();
        // Unlike the nickname, the comment is not trimmed, so leading and trailing spaces count
        // toward the 35-character limit.
        player_name = player_name_origin;
        if (player_comment.Length > 35) {
            SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle ("35文字以上入力されています。35文字以下で入力してください。", () => {});
            return;
        }
        if (GameUtility.RegularIsEmoticons (player_comment) || GameUtility.RegularIsTags (player_comment)) {
            SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle (GameUtility.invalidMes, () => {});
            return;
        } else if (string.IsNullOrEmpty (player_comment) || GameUtility.IsNullOrWhiteSpace (player_comment)) {
            SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle (GameUtility.voidMes, () => {});
            return;
        } else if (SingletonMonoBehaviour<MasterDataManager>.Instance.IsNgWordCheck (player_comment)) {
            SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle (GameUtility.invalidMes, () => {});
            return;
        } else {
            OnBtnPlayeraInfoChange ("ユーザー情報を変更しますか?\nコメント：" + player_comment);
        }
    }

    /// <summary>
    /// プレイヤー情報 変更（名前・コメント)
    /// </summary>
    public void OnBtnPlayeraInfoChange (string confirmTxt) {
        string text = confirmTxt;
        // Only the positive button starts the server update. The negative callback does nothing,
        // so the edit dialog stays open with its input.
        SingletonMonoBehaviour<DialogManager>.Instance.Open (text, () => {
            ConnectPlayerInfoUpdate();
        }, () => {
        });
    }
    private void ConnectPlayerInfoUpdate () {
        // The request body is built inside the callback from the current player_name and
        // player_comment, so it always carries both fields.
        SingletonMonoBehaviour<NetworkManager>.Instance.PostConnect<ResRegistEdit>("player/nickname_comment/", () => {
            var data = new ReqRegistEdit () {
                user_id = gdm.UserId,
                nickname = player_name,
                comment      =  player_comment
            };
            return JsonUtility.ToJson (data);
        }, (ResRegistEdit _res) => {
            // The local state changes only after the player dismisses the success dialog. Then the
            // labels, origin values and GameDataManager copies all take the sent values, both
            // dialogs close and the header is refreshed.
            SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle ("ユーザー情報を変更しました", () => {
                lblPlayerName.text = player_name;
                lblPlayerComment.text = player_comment;
                player_name_origin = player_name;
                player_comment_origin = player_comment;
                CloseDialogName ();
                CloseDialogCommnet ();
                SingletonMonoBehaviour<GameDataManager>.Instance.NickName = player_name;
                SingletonMonoBehaviour<GameDataManager>.Instance.user.data.nickname = player_name;
                SingletonMonoBehaviour<GameDataManager>.Instance.user.data.comment = player_comment;
                SingletonMonoBehaviour<HeaderFooterManager>.Instance.UpdateHeaderInfo();
            });
        }, (ResStatus _error) => {
        }, () => {
            // This last callback calls the method again, which resends the request with the values
            // held at that moment.
            ConnectPlayerInfoUpdate();
        });
    }

    /// <summary>
    /// Serialized with JsonUtility; its public field names become the JSON keys.
    /// </summary>
    class ReqRegistEdit {
        public uint user_id;
        public string nickname;
        public string comment;
    }
    /// <summary>
    /// Response type for PostConnect; it declares only a status field.
    /// </summary>
    class ResRegistEdit {
        public int status;
    }
}
