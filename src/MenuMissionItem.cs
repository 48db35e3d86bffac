/*
 * Shows one mission entry in a menu list. Set looks up the entry's condition type in master data,
 * has GetMissionTitle build the title text from that type's desc string, tints both labels and the
 * star by clear state, and then activates the object. Hide deactivates it again.
 */
using UnityEngine;

/// <summary>
/// メニューのミッションアイテムクラス
/// </summary>
public class MenuMissionItem : MonoBehaviour
{
    /// <summary>
    /// ミッションラベル
    /// </summary>
    public UILabel lblMission;

    /// <summary>
    /// タイトルラベル
    /// </summary>
    public UILabel lblTitle;

    /// <summary>
    /// クリア済みの星画像
    /// </summary>
    public UISprite imgStar;

    /// <summary>
    /// Start
    /// </summary>
    void Start()
    {

    }

    /// <summary>
    /// Update
    /// </summary>
    void Update()
    {

    }

    /// <summary>
    /// セットする
    /// </summary>
    /// <param name="_progress">進捗情報</param>
    public void Set(TrophyProgress _progress)
    {
        // condition_type selects a master trophy-type record; its type field picks the title
        // format below, and its desc is used as the format string.
        var trophyType = SingletonMonoBehaviour<MasterDataManager>.Instance.GetTrophyType(_progress.condition_type);

        // タイトルを取得する
        this.lblTitle.text = GetMissionTitle(_progress, trophyType);

        // ラベルと星の色を変更する
        this.lblMission.color = _progress.is_clear == ClearFlag.CLEAR ? Color.green : Color.gray;
        this.lblTitle.color = _progress.is_clear == ClearFlag.CLEAR ? Color.green : Color.gray;
        // The star is white when cleared and black otherwise, so the same clear test drives all
        // three colors.
        this.imgStar.color = _progress.is_clear == ClearFlag.CLEAR ? Color.white : Color.black;

        // Activation comes after every field is set; Hide reverses only this step.
        gameObject.SetActive(true);
    }

    /// <summary>
    /// ミッションのタイトルを取得する
    /// </summary>
    /// <returns>ミッションのタイトル</returns>
    /// <param name="_progress">進捗情報</param>
    /// <param name="_trophyType">実績条件情報</param>
    private string GetMissionTitle(TrophyProgress _progress, MasterTrophyType.Param _trophyType)
    {
        var missionTitle = string.Empty;
        // For skill-use missions, _progress.value is treated as an id that picks which master
        // record's name fills the desc placeholder.
        if (_trophyType.type == (int)MissionType.SKILL_USE_COUNT)
        {
            // スキル使用回数ミッション

            if (_progress.ability_type == (int)AbilityType.Skill)
            {
                // スキル
                var masterSkill = SingletonMonoBehaviour<MasterDataManager>.Instance.GetSkill(_progress.value);
                missionTitle = string.Format(_trophyType.desc, masterSkill.name);
            }
            else if (_progress.ability_type == (int)AbilityType.Status)
            {
                // ステータスアビリティ
                var masterStatusAbility = SingletonMonoBehaviour<MasterDataManager>.Instance.GetStatusAbility(_progress.value);
                missionTitle = string.Format(_trophyType.desc, masterStatusAbility.name);
            }
            else
            {
                // パッシブアビリティ
                var masterPassiveAbility = SingletonMonoBehaviour<MasterDataManager>.Instance.GetPassiveAbility(_progress.value);
                // Any ability_type other than Skill or Status falls through to the passive-ability
                // lookup.
                missionTitle = string.Format(_trophyType.desc, masterPassiveAbility.name);
            }
        }
        else if (_trophyType.type == (int)MissionType.CLEAR_LEVEL ||
                 _trophyType.type == (int)MissionType.ENEMY_TOTAL_DEFEAT_COUNT ||
                 _trophyType.type == (int)MissionType.ENEMY_ATTR_DEFEAT_COUNT ||
                 _trophyType.type == (int)MissionType.ENEMY_KIND_DEFEAT_COUNT)
        {
            // 特定の値を取るミッションタイトルはその値を埋め込む
            missionTitle = string.Format(_trophyType.desc, _progress.value);
        }
        else
        {
            // 特殊な形のミッションタイトルは、そのまま表示する
            missionTitle = _trophyType.desc;
        }

        return missionTitle;
    }

    /// <summary>
    /// 非表示にする
    /// </summary>
    public void Hide()
    {
        // Labels and colors keep their last values until the next Set.
        gameObject.SetActive(false);
    }
}
