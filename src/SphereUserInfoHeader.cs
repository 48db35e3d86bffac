/*
 * Draws the header: the user name, current and maximum life, the stone count and gold, with each
 * number rendered digit by digit as sprites from GameDataManager's user data. Awake caches the
 * manager so Start and later refresh calls can use it.
 */
using UnityEngine;

public class SphereUserInfoHeader : MonoBehaviour {

	const int ZenyDigitMax = 8;
	const int LifeDigitMax = 3;

	public UILabel lblUserName;
	public Transform lifeBar;

	public UISprite[] lifeNowImages;
	public UISprite[] lifeMaxImages;

	public UISprite[] goldValueImages;
	public UISprite[] stoneValueImages;

	private GameDataManager gdm;

	// Use this for initialization
	void Awake ()
	{
		gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
	}

	void Start ()
	{
		UpdateHeaderInfo();
	}

	void Update ()
	{
	}

	public void UpdateHeaderInfo()
	{
		lblUserName.text = gdm.NickName;

		UpdateLifeNum();
		UpdateGoldCnt();
		UpdateZenyCnt();
	}

	public void UpdateLifeNum()
	{
		ushort liferNum = gdm.user.data.current_lp;

		// Padding to three digits gives each image one digit from the left: life 42 becomes 042,
		// drawn as hp_0, hp_4, hp_2.
		string strCurrentValue = liferNum.ToString().PadLeft(3, '0');
		
		for(int i = 0; i < lifeNowImages.Length; i++)
		{
			// 1桁ずつ転記
			string strNum = strCurrentValue.Substring(i,1);
			
			// 画像指定
			string spriteName = "hp_" + strNum;
			lifeNowImages[i].spriteName = spriteName;
		}


		ushort maxLifeNum = gdm.user.data.max_lp;

		string maxValue = maxLifeNum.ToString().PadLeft(3, '0');
		
		for(int i = 0; i < lifeMaxImages.Length; i++)
		{
			// 1桁ずつ転記
			string strNum = maxValue.Substring(i,1);
			
			// 画像指定
			string spriteName = "hp_" + strNum;
			lifeMaxImages[i].spriteName = spriteName;
		}
	}

	public void UpdateGoldCnt()
	{
		// 保持石現在数表示 ------------------------------------------------------------------------

		int stoneCount = gdm.user.data.stone_count + gdm.user.data.free_stone_count;

		// 8桁に達していないので数値を確認
		int strStone = stoneCount.ToString().Length;
		
		// Paid and free stones are summed and padded to eight digits, one digit per image from the
		// left.
		string strCurrentValue = stoneCount.ToString().PadLeft(8, '0');
		
		for(int i = 0; i < stoneValueImages.Length; i++)
		{
			// 1桁ずつ転記
			string strNum = strCurrentValue.Substring(i,1);
			
			// 画像指定
			string spriteName = "st02_" + strNum;
			// Leading zeros become blank: 1200 pads to 00001200 with length 4, so the zeros at
			// positions 0 to 3 show st01_null and those at 6 and 7, at or past 8 - 4, show st02_0.
			if(strNum == "0")
			{
				if( ZenyDigitMax - strStone <= i )
				{
					spriteName = "st02_0";
				}
				else
				{
					spriteName = "st01_null";
				}
			}
			stoneValueImages[i].spriteName = spriteName;
		}
	}

	/// <summary>
	/// Same digit layout as UpdateGoldCnt, applied to the gold value with st01 sprites.
	/// </summary>
	public void UpdateZenyCnt()
	{
		// 8桁に達していないので数値を確認
		int strMetal = gdm.user.data.gold.ToString().Length;
		
		string strCurrentValue = gdm.user.data.gold.ToString().PadLeft(8, '0');
		
		for(int i = 0; i < stoneValueImages.Length; i++)
		{
			// 1桁ずつ転記
			string strNum = strCurrentValue.Substring(i,1);
			
			// 画像指定
			string spriteName = "st01_" + strNum;
			if(strNum == "0")
			{
				if( ZenyDigitMax - strMetal <= i )
				{
					spriteName = "st01_0";
				}
				else
				{
					spriteName = "st01_null";
				}
			}
			goldValueImages[i].spriteName = spriteName;
		}
	}
}
