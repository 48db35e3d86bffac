/*
 * Drives the post-battle accessory screen. Set shows one BtlResultAcceGroup for each unit with an
 * accessory equipped, and each group reports back through EndResultAcceAction. Once every shown
 * group has finished, units flagged for accessory trust are shown one at a time in trustGetWindow,
 * and each OK moves to the next. After the last one, or if there are none, the OK button appears,
 * and OnOkButton hands control back through the stored callback.
 */
using System.Collections.Generic;
using UnityEngine;

public class BattleResultAcceLvUpWindow : MonoBehaviour
{
    [SerializeField]
    public BattleResultTrustGetWindow trustGetWindow;
    [SerializeField]
    public List<GameObject> acceGroups;
    [SerializeField]
    public GameObject objOkButton;

    private RespBattleResult resultData;
    private System.Action callback;
    private int trustGetCount;

    /// <summary>
    /// Number of accessory groups Set made visible. EndResultAcceAction waits until
    /// resultAcceEndCount reaches it.
    /// </summary>
    private int resultAcceUpMaxCount;
    private int resultAcceEndCount;

    private List<RespUnitStatus> trustGetAcce = new List<RespUnitStatus>();

    void Start()
    {
    }

    void Update()
    {
    }

    public void Set(RespBattleResult _data, UIAtlas _atlas, System.Action _callback)
    {
        this.callback = _callback;

        this.resultData = _data;
        int accGroupIdx = 0;
        foreach (var item in resultData.unit_status)
        {
            UnitData unit = SingletonMonoBehaviour<GameDataManager>.Instance.userUnit.GetUnitData(item.unique_unit_id);

            // アクセサリ装備がないとき
            if (unit.equipAcceId == 0)
                continue;

            // Groups are filled in order from index 0. So acceGroups needs at least as many
            // entries as there are units with an accessory, or this indexing throws.
            GameObject acceObj = this.acceGroups[accGroupIdx];
            acceObj.SetActive(true);
            BtlResultAcceGroup acceGroup = acceObj.GetComponent<BtlResultAcceGroup>();
            acceGroup.Set(item, this.EndResultAcceAction);
            accGroupIdx++;
        }
        resultAcceUpMaxCount = accGroupIdx;
    }

    public void EndResultAcceAction()
    {
        ++resultAcceEndCount;
        if (resultAcceEndCount >= resultAcceUpMaxCount)
        {
            this.ResultAcceTrustGetAction();
        }
    }

    private void ResultAcceTrustGetAction()
    {
        foreach (var item in this.resultData.unit_status)
        {
            if (item.is_give_trust_for_accessory == 1)
            {
                trustGetAcce.Add(item);
            }
        }

        if (this.trustGetAcce.Count == 0)
        {
            this.objOkButton.SetActive(true);
        }
        else
        {
            this.ShowTrustGetWindow();
        }
    }

    private void ShowTrustGetWindow()
    {
        // trustGetCount indexes trustGetAcce, and OnOkBtnToTrustGet increments it before each
        // further call. With 2 flagged units, the window shows index 0, then index 1, then the OK
        // button.
        var unitStatus = trustGetAcce[this.trustGetCount];
        this.trustGetWindow.Set(1, unitStatus, this.OnOkBtnToTrustGet);
    }

    public void OnOkBtnToTrustGet()
    {
        this.trustGetCount++;
        if(this.trustGetCount >= trustGetAcce.Count)
        {
            this.objOkButton.SetActive(true);
        }
        else
        {
            this.ShowTrustGetWindow();
        }
    }

    public void OnOkButton()
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("dialog_ok");
        if(this.callback != null)
        {
            this.callback();
        }
    }
}
