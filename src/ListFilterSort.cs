/*
 * Stores list filter and sort choices and saves them in Unity PlayerPrefs as comma-separated text.
 * ListFilterData keeps one bool per ListFilter value in a fixed 62-slot array, with set_flag
 * marking that some flag was on when saved or loaded. Each IsSet method checks an inclusive range
 * of enum values for any flag that is on. ListSortData keeps a sort type and an order, saves them
 * as two numbers, and maps them to a label and a sprite name.
 */
using UnityEngine;

/// <summary>
/// リストフィルター
/// </summary>
public class ListFilterData
{
    /// <summary>
    /// Within this class, it becomes true only in SaveAllFlags or GetAllFlags when some flag is on,
    /// and false only in ResetAllFlag.
    /// </summary>
    public bool set_flag;
    /// <summary>
    /// Indexed by (int)ListFilter, so any ListFilter value used must be below 62 or indexing
    /// throws.
    /// </summary>
    private bool[] flags = new bool[62];

    public void SetFlag(ListFilter _type, bool _flag)
    {
        this.flags[(int)_type] = _flag;
    }

    public bool IsFlag(ListFilter _type)
    {
        return this.flags[(int)_type];
    }

	/// <summary>
	/// 全フラグリセット
	/// </summary>
	public void ResetAllFlag()
	{
        for (int i = 0; i < this.flags.Length; i++) 
		{
            this.flags[i] = false;	
        }
        this.set_flag = false;
    }

	/// <summary>
	/// 全状態データをコピー
	/// </summary>
	/// <param name="_data"></param>
	public void CopyAllFlag(ListFilterData _data)
	{
        for (int i = 0; i < this.flags.Length; i++) 
		{
            // Copies every flag but leaves set_flag as it is.
            this.flags[i] = _data.IsFlag((ListFilter)i);
        }
	}

    /// <summary>
    /// 変更チェック
    /// </summary>
    /// <param name="_data"></param>
    public bool CheckChangeFlags(ListFilterData _data)
    {
        bool re = false;
        for (int i = 0; i < this.flags.Length; i++) 
        {
            // Returns true at the first index where the two differ; set_flag is not compared.
            if(this.flags[i] != _data.IsFlag((ListFilter)i)) 
            { 
                re = true;
                break;
            }
        }

        return re;
    }

    /// <summary>
    /// フラグのオンがあるか
    /// </summary>
    /// <returns></returns>
    public bool CheckFlagOn()
    {
        bool re = false;
        for (int i = 0; i < this.flags.Length; i++) 
        {
            if(this.flags[i]) 
            { 
                return true;
            }
        }

        return re;
    }

    /// <summary>
    /// PlayerPrefsに状態を保存
    /// </summary>
    /// <param name="_saveName"></param>
    public void SaveAllFlags(string _saveName)
    {
        // The string is built first. set_flag can turn true here but never false, so saving with
        // every flag off keeps an earlier true.
        string str = this.GetAllFlagToStr();

        for (int i = 0; i < this.flags.Length; i++) 
		{
            if(this.flags[i]) 
            { 
                this.set_flag = true;
                break;
            }
        }

        // Flags 0 and 2 on give "1,0,1,0,…", 62 values in all.
        PlayerPrefs.SetString(_saveName, str);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// PlayerPrefsから値を取得
    /// </summary>
    public void GetAllFlags(string _saveName)
    {
        // PlayerPrefs.GetString returns an empty string for a missing key, and SetAllFlagToStr
        // then leaves the current flags unchanged.
        string str = PlayerPrefs.GetString(_saveName);
        this.SetAllFlagToStr(str);       

        for (int i = 0; i < this.flags.Length; i++) 
		{
            if(this.flags[i]) 
            { 
                this.set_flag = true;
                break;
            }
        }
    }

    private void SetAllFlagToStr(string _str)
    {
        if(_str == null) { return ; }
        if(_str.Length <= 0) { return ; }

        // Parts are matched to flags by position.
        string[] flag = _str.Split(',');

        for (int i = 0; i < this.flags.Length; i++) 
		{
            // A save shorter than the array, such as 40 values, turns the remaining flags off;
            // extra values are ignored.
            if(flag.Length <= i)
            {
                this.flags[i] = false;
                continue; 
            }

            // int.Parse throws on a non-numeric part, and any number other than 1 means off.
            int f = int.Parse(flag[i]);
            if(f == 1)
            {
                this.flags[i] = true;
            }
            else
            {
                this.flags[i] = false;
            }
        }
    }

    private string GetAllFlagToStr()
    {
        string re = string.Empty;

        for (int i = 0; i < this.flags.Length; i++) 
		{
            // A comma goes before every value except the first.
            if(i != 0) { re += ","; }

            string fStr = this.flags[i] ? "1" : "0";
            re += fStr;
        }

        return re;
    }

    public bool IsSetRarity()
    {
        bool re = false;
        // Inclusive range by enum value. The other IsSet methods follow the same pattern, so each
        // group's ListFilter values must be contiguous.
        for (int i = (int)ListFilter.Rare1; i <= (int)ListFilter.Rare6; i++) 
        {
            if(this.flags[i])
            {
                re = true;
                break;
            }
        }

        return re;
    }

    public bool IsSetType()
    {
        bool re = false;
        for (int i = (int)ListFilter.M_Type1; i <= (int)ListFilter.M_Type3; i++) 
        {
            if(this.flags[i])
            {
                re = true;
                break;
            }
        }

        return re;
    }

    public bool IsSetElement()
    {
        bool re = false;
        for (int i = (int)ListFilter.Element0; i <= (int)ListFilter.Element5; i++) 
        {
            if(this.flags[i])
            {
                re = true;
                break;
            }
        }

        return re;
    }

    public bool IsSetBrood()
    {
        bool re = false;
        for (int i = (int)ListFilter.Brood0; i <= (int)ListFilter.Brood7; i++) 
        {
            if(this.flags[i])
            {
                re = true;
                break;
            }
        }

        return re;
    }

    public bool IsSetResistEle()
    {
        bool re = false;
        for (int i = (int)ListFilter.Resist0; i <= (int)ListFilter.Resist5; i++) 
        {
            if(this.flags[i])
            {
                re = true;
                break;
            }
        }

        return re;
    }

    public bool IsSetResist()
    {
        bool re = false;
        for (int i = (int)ListFilter.Resist_STATUSAIL_NORMALATK; i <= (int)ListFilter.Resist_STATUSAIL_TOWHIP; i++) 
        {
            if(this.flags[i])
            {
                re = true;
                break;
            }
        }

        return re;
    }

    public bool IsSetTrust()
    {
        bool re = false;
        for (int i = (int)ListFilter.Brood_Y; i <= (int)ListFilter.Brood_N; i++) 
        {
            if(this.flags[i])
            {
                re = true;
                break;
            }
        }

        return re;
    }

    public bool IsSetEquip()
    {
        bool re = false;
        for (int i = (int)ListFilter.Equip_Y; i <= (int)ListFilter.Equip_N; i++) 
        {
            if(this.flags[i])
            {
                re = true;
                break;
            }
        }

        return re;
    }

    public bool IsSetSkillEquip()
    {
        bool re = false;
        for (int i = (int)ListFilter.SkillEquip_Attack; i <= (int)ListFilter.SkillEquip_Support; i++) 
        {
            if(this.flags[i])
            {
                re = true;
                break;
            }
        }

        return re;
    }

    public bool IsSetItemType()
    {
        bool re = false;
        for (int i = (int)ListFilter.BattleItem; i <= (int)ListFilter.SkillItem; i++) 
        {
            if(this.flags[i])
            {
                re = true;
                break;
            }
        }

        return re;
    }

    public bool IsSetMaterialType()
    {
        bool re = false;
        for (int i = (int)ListFilter.MaterialAll; i <= (int)ListFilter.MaterialBorder; i++) 
        {
            if(this.flags[i])
            {
                re = true;
                break;
            }
        }

        return re;
    }

    public bool IsSetSkillType()
    {
        bool re = false;
        for (int i = (int)ListFilter.SkillLv1; i <= (int)ListFilter.SkillLv6; i++) 
        {
            if(this.flags[i])
            {
                re = true;
                break;
            }
        }

        return re;
    }
}

/// <summary>
/// リストのソート
/// </summary>
public class ListSortData
{
    public SortType sortType = SortType.No;
    public SortOrderType orderType = SortOrderType.Ascending;
    /// <summary>
    /// Labels indexed by (int)sortType in GetSortName; a sortType at or above 16 throws.
    /// </summary>
    string[] sortName = new string[]{"No", "Lv", "レア", "HP", "SP", "攻撃", "防御", "魔力", "速さ", "入手順", "覚醒値", "名前", "ログイン時間", "ユーザLv", "魔者Lv", "最高レア"};

    public void SaveSortType(string _saveName)
    {
        // Saved as "type,order" with enum numbers: sortType 2 and orderType 1 give "2,1".
        string save = ((int)this.sortType).ToString() + "," + ((int)this.orderType).ToString();
        PlayerPrefs.SetString(_saveName, save);
        PlayerPrefs.Save();
    }

    public void GetSortType(string _saveName)
    {
        string str = PlayerPrefs.GetString(_saveName);
        // A missing or empty save leaves the current values, which default to No and Ascending.
        if(str == null) { return ; }
        if(str.Length <= 0) { return ; }

        // Needs at least two parts; malformed text makes int.Parse or the indexing throw.
        string[] data = str.Split(',');
        this.sortType = (SortType)int.Parse(data[0]);
        this.orderType = (SortOrderType)int.Parse(data[1]);
    }

    public bool CheckChangeData(ListSortData _data)
    {
        // Any change in either the type or the order counts as a change.
        if(this.sortType == _data.sortType && this.orderType == _data.orderType)
        {
            return false;
        }

        return true;
    }

    public string GetSortName()
    {
        return this.sortName[(int)this.sortType];
    }

    public string GetOrderSpriteName()
    {
        // Chooses the ascending or descending sprite name from orderType.
        return (this.orderType == SortOrderType.Ascending) ? "filter_asc" : "filter_desc";
    }
}
