using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// バトルで出たドロップ品詳細結果
/// </summary>
public class BtlDropBoxResult : MonoBehaviour
{
    /// <summary>
    /// アイテム取得挙動デリゲート
    /// </summary>
    private delegate Texture GetTexDelegate(BtlDropItemData _data);

    /// <summary>
    /// ドロップ品リスト
    /// </summary>
    List<BtlDropItemData> items;
    /// <summary>
    /// ドロップ品挙動グループ
    /// </summary>
    public GameObject moveGroup;
    /// <summary>
    /// ドロップ品テクスチャ
    /// </summary>
    public UITexture texItem;
    /// <summary>
    /// アイテム入手個数の×ラベル
    /// </summary>
    public UILabel lblX;
    /// <summary>
    /// ドロップ品の個数ラベル
    /// </summary>
    public UILabel lblCount;
    /// <summary>
    /// ドロップ品詳細グループ
    /// </summary>
    public GameObject infoGroup;
    /// <summary>
    /// ドロップ品テクスチャ
    /// </summary>
    public UITexture texItemIcon;
    /// <summary>
    /// 星画像リスト
    /// </summary>
    public UISprite[] imgStars;
    /// <summary>
    /// 星グループ
    /// </summary>
    public UIGrid gridStars;
    /// <summary>
    /// 入手テキスト
    /// </summary>
    public UILabel lblGet;
    /// <summary>
    /// 説明テキスト
    /// </summary>
    public UILabel lblDesc;
    /// <summary>
    /// アイテム配列インデックス
    /// </summary>
    private int index;

    /// <summary>
    /// 移動速度
    /// </summary>
    private float moveTime = 0.5f;
    /// <summary>
    /// α挙動速度
    /// </summary>
    private float alphaTime = 0.5f;
    /// <summary>
    /// ボックス獲得挙動終了時間
    /// </summary>
    private float invokeTime = 1.0f;

    /// <summary>
    /// テクスチャ取得用デリゲート
    /// </summary>
    private GetTexDelegate GetTexture;
    /// <summary>
    /// 移動終了コールバック
    /// </summary>
    private System.Action<BtlDropItemData> moveSetCallback;
    /// <summary>
    /// アイテム情報設定用コールバック
    /// </summary>
    private System.Action<BtlDropItemData> infoSetCallback;

    /// <summary>
    /// ドロップ挙動が終了したかどうか
    /// </summary>
    private bool isEndDropView = false;
    /// <summary>
    /// アイテム情報を開いたかどうか
    /// </summary>
    private bool isOpenInfo = false;
    /// <summary>
    /// スキップ可能か
    /// </summary>
    public bool isSkip = false;

    /// <summary>
    /// スタート
    /// </summary>
    void Start()
    {

    }

    /// <summary>
    /// アップデート
    /// </summary>
    void Update() { }

    /// <summary>
    /// ドロップ品詳細を設定
    /// </summary>
    /// <param name="_list">ドロップ品リスト</param>
    public void Set(List<BtlDropItemData> _list)
    {
        // The texture getter and info setter are chosen here from the first entry; ResetDropView
        // chooses them again for each later entry.
        items = _list;
        SelectDelegates(items[index]);

        // index is 0 here on the first call, and ResetDropView puts it back to 0 after the last
        // entry, so each call starts from the front of the list.
        UpdateDropView(items[index]);
        UpdateInfo(items[index]);
        DropView();
    }

    /// <summary>
    /// ドロップ品表示挙動を更新する
    /// </summary>
    /// <param name="_data">ドロップ品情報</param>
    private void UpdateDropView(BtlDropItemData _data)
    {
        Texture tex = GetTexture(_data);
        // The picture is shown at half its source size, e.g. a 256x256 texture becomes 128x128.
        texItem.SetDimensions(tex.width / 2, tex.height / 2);
        texItem.mainTexture = tex;
        lblCount.text = _data.data.item_count.ToString();
    }

    /// <summary>
    /// ドロップ品を表示する
    /// </summary>
    private void DropView()
    {
        Debug.Log("ドロップ表示");
        // A tap is only taken while an entry is showing; OnTap clears this again after one tap.
        isSkip = true;
        moveGroup.SetActive(true);

        MoveInfoAlpha(alphaTime);
        TweenScale ts = TweenScale.Begin(moveGroup, moveTime, Vector3.one);
        TweenPosition tp = TweenPosition.Begin(moveGroup, moveTime, new Vector3(0, 400, 0));

        if (tp == null) Debug.Log("TweenPosition is null");

        // Set replaces any earlier finish handler, so only this one runs when the move ends.
        EventDelegate.Set(tp.onFinished, delegate ()
        {
            Debug.Log("ドロップ表示挙動終了");
            Destroy(ts);
            Destroy(tp);
            OpenInfo();
        });
    }

    /// <summary>
    /// ドロップ品表示終了処理
    /// </summary>
    private void EndDropView()
    {
        // Set before the close tweens start so a late EndDropWaitCallback cannot start a second
        // close.
        isEndDropView = true;

        CloseInfo();
        MoveInfoAlpha(alphaTime, false);

        TweenPosition tp = TweenPosition.Begin(moveGroup, moveTime, new Vector3(0, 500, 0));
        EventDelegate.Set(tp.onFinished, delegate()
        {
            Destroy(tp);
            ResetDropView();
        });
    }

    /// <summary>
    /// Called by Invoke after the info panel opens; skipped when the close has already started.
    /// </summary>
    private void EndDropWaitCallback()
    {
        if (isEndDropView) return;
        EndDropView();
    }

    /// <summary>
    /// ドロップ挙動を初期化する
    /// </summary>
    private void ResetDropView()
    {
        // Put back to the starting pose (scale zero, lower position) so DropView can grow and move
        // it again for the next entry.
        moveGroup.transform.localPosition = new Vector3(0, 200, 0);
        moveGroup.transform.localScale = Vector3.zero;
        isEndDropView = false;
        // After the first entry the tweens run faster, 0.2 s instead of 0.5 s.
        moveTime = 0.2f;
        alphaTime = 0.2f;

        // More entries remain: load the next one and show it after a short pause.
        if (index < items.Count - 1)
        {
            index++;
            SelectDelegates(items[index]);
            UpdateDropView(items[index]);
            UpdateInfo(items[index]);
            Invoke("DropView", 0.5f);
        }
        else
        {
            // After the last entry the state is reset so the next Set starts from the first item,
            // and the current box is removed.
            index = 0;
            isSkip = false;
            BattleDropItemManager.Instance.DestroyNowBox();
        }
    }

    /// <summary>
    /// ドロップ品情報を透過
    /// </summary>
    /// <param name="_time">速度</param>
    /// <param name="_isView">表示ならtrue 非表示ならfalse</param>
    private void MoveInfoAlpha(float _time, bool _isView = true)
    {
        float alpha = _isView ? 1f : 0f;
        TweenAlpha ta = TweenAlpha.Begin(texItem.gameObject, _time, alpha);
        TweenAlpha ta2 = TweenAlpha.Begin(lblX.gameObject, _time, alpha);
        TweenAlpha ta3 = TweenAlpha.Begin(lblCount.gameObject, _time, alpha);
        // Only the first tween's finish is watched; all three have the same duration, so they are
        // removed together.
        EventDelegate.Set(ta.onFinished, delegate() {
            Destroy(ta);
            Destroy(ta2);
            Destroy(ta3);
        });
    }

    /// <summary>
    /// ドロップ品詳細を開く
    /// </summary>
    private void OpenInfo()
    {
        // isOpenInfo becomes true only after the open tween ends, so a second call during the
        // tween is not blocked.
        if (isOpenInfo) return;

        infoGroup.transform.localScale = new Vector3(1f, 0f, 1f);
        infoGroup.gameObject.SetActive(true);
        TweenScale ts = TweenScale.Begin(infoGroup, 0.2f, Vector3.one);
        EventDelegate.Set(ts.onFinished, delegate()
        {
            // The info stays open for invokeTime seconds before EndDropView starts on its own.
            Invoke("EndDropWaitCallback", invokeTime);
            Destroy(ts);
            isOpenInfo = true;
        });
    }

    /// <summary>
    /// ドロップ品詳細を閉じる
    /// </summary>
    private void CloseInfo()
    {
        TweenScale ts = TweenScale.Begin(infoGroup, 0.2f, new Vector3(1f, 0f, 1f));
        EventDelegate.Set(ts.onFinished, delegate()
        {
            isOpenInfo = false;
            Destroy(ts);
        });
    }

    /// <summary>
    /// タップでスキップ出来る
    /// </summary>
    public void OnTap()
    {
        if (!isSkip) return;
        Debug.Log("OnTap");
        // A tap shortens the tween times of the next steps to 0.05 s; tweens already running keep
        // their speed.
        Test();
        isSkip = false;
    }

    private void Test()
    {
        moveTime = 0.05f;
        alphaTime = 0.05f;
    }

    /// <summary>
    /// ドロップ品情報を更新する
    /// </summary>
    /// <param name="_data">ドロップ品情報</param>
    private void UpdateInfo(BtlDropItemData _data)
    {
        // The icon uses the same texture as the moving picture.
        texItemIcon.mainTexture = GetTexture(_data);
        ResetStars();
        infoSetCallback(_data);
    }

    /// <summary>
    /// Chooses the texture getter and info setter for the given entry. The checks are not
    /// exclusive, so if several data fields are set the last match wins: unit over accessory over
    /// item.
    /// </summary>
    /// <param name="_data">ドロップ品情報</param>
    private void SelectDelegates(BtlDropItemData _data)
    {
        if (_data.itemData != null)
        {
            GetTexture = GetItemTexture;
            infoSetCallback = SetItemInfo;
        }
        if (_data.acceData != null)
        {
            GetTexture = GetAcceTexture;
            infoSetCallback = SetAcceInfo;
        }
        if (_data.unitData != null)
        {
            GetTexture = GetUnitTexture;
            infoSetCallback = SetUnitInfo;
        }
    }

    /// <summary>
    /// 星表記をリセット
    /// </summary>
    private void ResetStars()
    {
        for (int i = 0; i < imgStars.Length; i++)
        {
            imgStars[i].gameObject.SetActive(false);
        }
    }

    #region アイテムを取得する挙動
    /// <summary>
    /// アイテムテクスチャを取得する
    /// </summary>
    /// <param name="_data">ドロップ品データ</param>
    /// <returns></returns>
    private Texture GetItemTexture(BtlDropItemData _data)
    {
        // The entry is read from items[index] and not from _data; the caller always passes
        // items[index].
        int type = items[index].itemData.itemType;
        // Item type 15 takes its picture from ticket_icon_id rather than itemId.
        int id = type == 15 ? items[index].itemData.ticket_icon_id : items[index].itemData.itemId;
        Debug.Log("GetItemTexture type " + type + " id " + id);
        string path = AssetBundlePath.GetItemImgPath(type, id);
        string fileName = AssetBundlePath.GetItemFileName(type, id);
        return AssetBundleManager.Instance.GetAsset<Texture>(path, fileName);
    }

    /// <summary>
    /// アクセ画像取得
    /// </summary>
    /// <param name="_data">ドロップデータ</param>
    /// <returns></returns>
    private Texture GetAcceTexture(BtlDropItemData _data)
    {
        int id = items[index].acceData.accessoryId;
        string path = AssetBundlePath.GetAcceImgPath(id);
        string fileName = AssetBundlePath.GetAcceImgFileName(id);
        return AssetBundleManager.Instance.GetAsset<Texture>(path, fileName);
    }

    /// <summary>
    /// ユニット画像取得
    /// </summary>
    /// <param name="_data">ドロップ品データ</param>
    /// <returns></returns>
    private Texture GetUnitTexture(BtlDropItemData _data)
    {
        int id = items[index].unitData.unitId;
        string path = AssetBundlePath.GetUnitPath(id);
        string fileName = "image_full";
        return AssetBundleManager.Instance.GetAsset<Texture>(path, fileName);
    }
    #endregion

    #region 各アイテム情報挙動
    /// <summary>
    /// アイテムデータを反映する
    /// </summary>
    /// <param name="_data"></param>
    private void SetItemInfo(BtlDropItemData _data)
    {
        lblGet.text = _data.itemData.name + "を入手!!";
        lblDesc.text = _data.itemData.desc;
        // The rarity must not be larger than imgStars.Length, or the index goes past the end of
        // the array.
        for (int i = 0; i < _data.itemData.rarity; i++)
        {
            imgStars[i].gameObject.SetActive(true);
        }
        // Asks the grid to lay out the stars again so the visible ones end up centred.
        gridStars.repositionNow = true;
    }

    /// <summary>
    /// アクセデータを反映する
    /// </summary>
    /// <param name="_data"></param>
    private void SetAcceInfo(BtlDropItemData _data)
    {
        lblGet.text = _data.acceData.name + "を入手!!";
        lblDesc.text = _data.acceData.desc;
        for (int i = 0; i < _data.acceData.rare; i++)
        {
            imgStars[i].gameObject.SetActive(true);
        }
        gridStars.repositionNow = true;
    }

    /// <summary>
    /// ユニットデータを反映する
    /// </summary>
    /// <param name="_data"></param>
    private void SetUnitInfo(BtlDropItemData _data)
    {
        lblGet.text = _data.unitData.name + "を入手!!";
        lblDesc.text = _data.unitData.shortDesc;
        for (int i = 0; i < _data.unitData.rare; i++)
        {
            imgStars[i].gameObject.SetActive(true);
        }
        gridStars.repositionNow = true;
    }
    #endregion

}
