using UnityEngine;
using System.Collections;

/// <summary>
/// メニュー コンタクトシーン管理クラス
/// </summary>
public class MenuContactSceneState: MonoBehaviour {
    
    // Fade
    public Fade fade;

    /// <summary>
    /// メール件名と本文は自由に変更していただいて大丈夫です。
    /// ここに記載されていない内容が入る事もあるので、
    /// 本文には&ldquo;以下の「確認事項」であたる項目は変更しない。&rdquo;としています
    /// </summary>

    const string MAIL_ADRESS = "support@studio.example";

    const string NEW_LINE = "\n";
    const string CAUTION_STATEMENT = "---------以下の内容はそのままで---------\n";

    string[] strMailTitles = new string[] {
        "ご意見・ご要望",
        "仕様に関して",
        "データ復旧に関して",
        "引き継ぎに関して",
        "課金に関して",
        "不具合に関して",
        "その他"
    };

    void Awake(){
        SingletonMonoBehaviour<HeaderFooterManager>.Instance.SetBackButton(BackButton);
    }
    void Start() {
        StartCoroutine (IE_WaitToShowStartAnimAlpha ());
    }
    void Update() {
        
    }

    IEnumerator IE_WaitToShowStartAnimAlpha (){
        fade.SetFadeAlpha (1.0f);
        yield return new WaitForSeconds (0.05f);
        fade.FadeIn (0.35f);
    }

    /// <summary>
    /// ヘッダーの戻るボタン（トップに戻る)
    /// </summary>
    public void BackButton () {
        fade.FadeOut(0.35f, () => {
            SceneControl.Load(SceneType.Menu, true);
        });
    }

    /// <summary>
    /// よくある質問ボタン
    /// </summary>
    public void OnBtnFaq () {
    }

    /// <summary>
    /// メール作成ボタン
    /// </summary>
    public void OnBtnContact (BtnLevelInfo _info) {
        MailTemplete (_info.levelNo);
    }

    /// <summary>
    /// 問い合わせフォーム起動 
    /// </summary>
    /// <param name="_type">Type.</param>
    private void MailTemplete (int _type) {
        // 件名
        string mailTitle = strMailTitles [_type];

        // 本文の初期化
        string body = NEW_LINE + NEW_LINE + CAUTION_STATEMENT + NEW_LINE;

        #if UNITY_EDITOR 
        string my_model = "";
        #else
        string my_model = SystemInfo.deviceModel; // ご利用機種取得
        #endif

        // 本文
        body += "ユーザーID :" + SingletonMonoBehaviour<GameDataManager>.Instance.UserId + NEW_LINE;
        body += "ご利用OS   :" + SystemInfo.operatingSystem + NEW_LINE;
        body += "ご利用機種 :" + my_model + NEW_LINE;
        body += "アプリバージョン :" + Application.version + NEW_LINE;
        body = System.Uri.EscapeDataString (body);
        mailTitle = System.Uri.EscapeDataString (mailTitle);
        Application.OpenURL ("mailto:" + MAIL_ADRESS + "?subject=" + mailTitle + "&body=" + body);
    }
}
