using System;
using UnityEngine;

/// <summary>
/// 宝箱キャラクター表示
/// </summary>
public class DropBoxResultEvent : MonoBehaviour
{
    /// <summary>
    /// アニメーター
    /// </summary>
    public Animator anim;

    /// <summary>
    /// アイテムレアリティ
    /// </summary>
    private int rare;

    /// <summary>
    /// レアリティ別のエフェクト
    /// </summary>
    private string[] rareEffects = new string[] { string.Empty, string.Empty, "eoth0004", "eoth0005", "eoth0006", "eoth0007" };

    /// <summary>
    /// 挙動開始
    /// </summary>
    public bool isPlay = false;
    /// <summary>
    /// 挙動終了
    /// </summary>
    public bool isEnd = false;


    /// <summary>
    /// スタート
    /// </summary>
    void Start()
    {
    }

    /// <summary>
    /// アップデート
    /// </summary>
    void Update()
    {
    }

    /// <summary>
    /// アイテム結果挙動を設定
    /// </summary>
    /// <param name="_rare">アイテムレアリティ</param>
    public void Set(int _rare)
    {
        anim = transform.GetComponent<Animator>();

        rare = _rare;

        // An event is added at the end of every clip so OnOpenEnd runs when any of them finishes.
        // The clips are shared assets, so the event is added only once per clip.
        foreach (AnimationClip ac in anim.runtimeAnimatorController.animationClips)
        {
            if (Array.Exists(ac.events, e => e.functionName == "OnOpenEnd")) continue;
            AnimationEvent aev = new AnimationEvent();
            aev.functionName = "OnOpenEnd";
            aev.time = ac.length;
            ac.AddEvent(aev);
        }

        // The animator is kept off during the move and turned on in OnMoveEnd.
        anim.enabled = false;
        iTween.MoveTo(gameObject, iTween.Hash(
            "position", new Vector3(0, 0, -1),
            "time", 0.5f,
            "easeType", iTween.EaseType.easeInOutQuad,
            "oncompletetarget", gameObject,
            "oncomplete", "OnMoveEnd"
        ));
    }

    /// <summary>
    /// アイテム結果挙動終了
    /// </summary>
    public void OnOpenEnd()
    {
        isPlay = true;
        BattleDropItemManager.Instance.Action();
    }

    /// <summary>
    /// 移動終了
    /// </summary>
    public void OnMoveEnd()
    {
        anim.enabled = true;
        BattleEffectManager.Instance.CreateEffect("eoth0003", new Vector3(0,0,0.2f), null, null, false);
        // rare must be between 0 and 5. Rarity 0 and 1 have an empty name, so no extra effect is
        // made for them.
        if(rareEffects[rare] != string.Empty)
        {
            BattleEffectManager.Instance.CreateEffect(rareEffects[rare], new Vector3(0, 0, 0.2f), transform, null, false);
        }
    }

    /// <summary>
    /// 挙動終了
    /// </summary>
    public void EndResult()
    {
        Destroy(gameObject);
        BattleDropItemManager.Instance.isResultPlay = false;
    }
}
