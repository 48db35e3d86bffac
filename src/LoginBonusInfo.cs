/*
 * Parses the login-bonus status string into one LoginBonusStatus per box, which can then be looked
 * up by box id or by category.
 */
using System.Collections.Generic;

/// <summary>
/// ログインボーナスの状態
/// </summary>
public class LoginBonusStatus
{
	public int box_id;
    public List<int> box_no;
    public int next_box_no;
    public bool box_release_flag;
    public int category_type;

    public int GetNewBoxNo()
    {
        // Returns the last received box number; box_no must not be empty.
        return this.box_no[this.box_no.Count - 1];
    }
}

/// <summary>
/// ログインボーナスの情報
/// </summary>
public class LoginBonusData
{
	// ユーザごとの状態データ
	public List<LoginBonusStatus> datas;

    /// <summary>
    /// 作成
    /// </summary>
    /// <param name="_status"></param>
    public void Construct(string _status)
    {
        // datas is reset first, so null or empty input gives an empty list.
        this.datas = new List<LoginBonusStatus>();

        if(_status == null || _status == string.Empty) { return ; }

        // Records are split on \x04, and each record is box_id, a tab, then the status. The record
        // "7\t1\x012\x023\x030" gives box_id 7, box_no [1,2], next_box_no 3 and box_release_flag
        // false.
        string[] delim1 = new string[]{ "\x04" };
        string[] str = _status.Split(delim1, System.StringSplitOptions.None);
        foreach (var item in str) 
        {
            LoginBonusStatus status = new LoginBonusStatus();

            string[] delim2 = new string[]{ "\t" };
            string[] str2 = item.Split(delim2, System.StringSplitOptions.None);

            status.box_id = int.Parse(str2[0]);

            // ボックスステータス
            // 受け取り済みボックスID
            string[] delim3 = new string[]{ "\x02" };
            string[] str3 = str2[1].Split(delim3, System.StringSplitOptions.None);
            string gotBox = str3[0];

            string[] delim4 = new string[]{ "\x01" };
            string[] boxNo = gotBox.Split(delim4, System.StringSplitOptions.None);
            status.box_no = new List<int>();
            foreach(var no in boxNo)
            {
                status.box_no.Add(int.Parse(no));
            }


            // 最新の報酬プレゼント状態
            string[] delim5 = new string[]{ "\x03" };
            string[] nobox = str3[1].Split(delim5, System.StringSplitOptions.None);

            // 次の報酬プレゼントボックスNo　0は報酬なし
            int new_next_box_no = (nobox[0] == "None") ? 0 : int.Parse(nobox[0]);

            // 次の報酬プレゼントボックスの解放フラグ 0はプレゼント報酬を受取可能(解放済み) 1は全報酬受け取り済み
            int new_box_release_flag = int.Parse(nobox[1]);
            
            status.next_box_no = new_next_box_no;
            // Only a flag value of 1 counts as released.
            status.box_release_flag = (new_box_release_flag == 1);

            // category_type stays 0 when the box has no master entry.
            MasterLoginBonus.Param param = SingletonMonoBehaviour<MasterDataManager>.Instance.GetLoginBonus(status.box_id);
            if(param != null)
            {
                status.category_type = param.category_type;
            }

            this.datas.Add(status);
        }
    }

	/// <summary>
	/// ログインボーナスステータス取得
	/// </summary>
	/// <param name="boxId">ログインボーナスID</param>
	/// <returns>ログインボーナスステータス</returns>
	public LoginBonusStatus GetStatus(int boxId)
    {
        // Returns the first status with this id, or null.
        return this.datas.Find(p => p.box_id == boxId);
    }

    /// <summary>
    /// カテゴリタイプからログインボーナスステータス取得
    /// </summary>
    /// <param name="category_type"></param>
    /// <returns></returns>
    public LoginBonusStatus GetDataToCategory(int category_type)
    {
        // Returns the first status in this category, or null.
        return this.datas.Find(p => p.category_type == category_type);
    }

}
