using UnityEngine;

public class BtlUiAttackTargetIcon : MonoBehaviour
{
    public UILabel lblIdNumber;

    /// <summary>
    /// 攻撃しているユニットのインデックス
    /// </summary>
    public int selectNumber;

    // Use this for initialization
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
	}

    /// <summary>
    /// ボスエネミーから敵対象までの距離をとって座標をずらす
    /// </summary>
    public void TargetActive(int count, int index)
    {
        selectNumber = index;
        
        // Icons are spaced 42 units apart by the order in which they were matched to this boss.
        gameObject.transform.localPosition = new Vector3(count * 42, 0, 0);
        
        // Index 0 hides the icon, so callers pass the unit index plus one to show it.
        if (index > 0)
        {
            lblIdNumber.text = index.ToString();
            gameObject.SetActive(true);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}
