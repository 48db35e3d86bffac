/*
 * Builds the paged grid of stamp icons for a battle and sends a chosen stamp to every player over
 * Photon. On Start, SetStampTable clones a template icon for each stamp name. It picks the four
 * arena names or the sixteen multiplayer names by the current battle mode and lays them out under
 * one shared parent. Tapping an icon reaches StampIconPop, which plays a sound and sends an RPC to
 * all clients, the sender included; the handler passes the stamp to BattleUIManager. Arrow buttons
 * and drags call StampPageSlide, which moves the parent by one page width and locks input until
 * the move ends.
 */
using UnityEngine;
using System.Collections.Generic;

public class BtlUiStampDialog : Photon.MonoBehaviour
{
	public enum MultiStampType
	{
		/// <summary>
		/// Member order matches multiStamps, because each icon is tagged by casting its array index
		/// to this enum, and a tap sends the member name back as the stamp string.
		/// </summary>
		stamp_01 , stamp_02, stamp_03, stamp_04, stamp_05, stamp_06, stamp_07, stamp_08, stamp_09, stamp_10, stamp_11, stamp_12, stamp_13, stamp_14, stamp_15, stamp_16,
	}

	/// <summary>
	/// Member order matches arenaStamps for the same index-to-enum cast.
	/// </summary>
	public enum ArenaStampType
	{
		Multi_stamp_01 , Multi_stamp_02, Multi_stamp_03, Multi_stamp_04
	}

	[SerializeField]
	private GameObject stampsIconParent;
	[SerializeField]
	private GameObject stampObjectOrigin;

	[SerializeField]
	private BoxCollider		rightButton;

	[SerializeField]
	private BoxCollider		leftButton;

	private int					myViewId;
	/// <summary>
	/// True while a page slide runs; StampPageSlide ignores calls while it is set.
	/// </summary>
	private bool				isWait = false;

    string[] multiStamps = { "stamp_01", "stamp_02", "stamp_03", "stamp_04", "stamp_05", "stamp_06", "stamp_07", "stamp_08", "stamp_09", 
                                "stamp_10", "stamp_11", "stamp_12", "stamp_13", "stamp_14", "stamp_15", "stamp_16" };
    string[] arenaStamps = { "Multi_stamp_01", "Multi_stamp_02", "Multi_stamp_03", "Multi_stamp_04" };

	/// <summary>
	/// Current page, counting from 1.
	/// </summary>
	private int					page = 1;
	private int					allPage = 1;
	/// <summary>
	/// Horizontal distance in local units between the origins of consecutive pages; both icon
	/// placement and the slide tween use it.
	/// </summary>
	private int					pageSize = 550;

	List<BtlUiStampIcon>		stampIcons = new List<BtlUiStampIcon>();

	private void Start() 
	{
		SetStampTable();
	}
	private void Update() 
	{
	}

	/// <summary>
	/// Places icons in rows of four at x = -165, -55, 55 and 165, plus 550 for each later page.
	/// There are two rows per page, at y = 50 and -70, so eight icons fill a page. The four arena
	/// stamps fit one row and leave allPage at 1; the sixteen multiplayer stamps fill two pages.
	/// </summary>
	void SetStampTable()
	{
		stampIcons.Clear();

		int cnt = 0;
		const int sizeX = 110;
		const int sizeY = 120;

		// Starts at -165, the left edge of a four-column row centred on zero: (3 * 110) / -2.
		int px = (3 * sizeX) / -2;
		const int py = 50;
		int posy = py;

        int temp_AllPage = 0;

		if(SingletonMonoBehaviour<GameDataManager>.Instance.battleMode == GameDataManager.BattleMode.Arena)
		{
			foreach(string arenaStamp in arenaStamps)
			{
                // Page count taken before this icon can advance it; used after the loop.
                temp_AllPage = allPage;

				GameObject iconObj = Instantiate(stampObjectOrigin, transform.position, Quaternion.identity) as GameObject;

				iconObj.transform.parent = stampsIconParent.transform;
				iconObj.transform.localScale = Vector3.one;
				iconObj.transform.localPosition = new Vector3(px, posy, 0);
				iconObj.SetActive(true);

				iconObj.GetComponent<UISprite>().spriteName = arenaStamp;

				BtlUiStampIcon stampIcon = iconObj.GetComponent<BtlUiStampIcon>();
				stampIcon.arenaStampType = (ArenaStampType)cnt;
				stampIcons.Add(stampIcon);

				px += sizeX;
				// Wraps once px passes 165 on the current page, which happens when the fourth icon
				// moves it on to 275.
				if(px > ((3 * sizeX)/ 2) + ((allPage - 1) * pageSize))
				{
					px = ((3 * sizeX)/ -2) + ((allPage - 1) * pageSize);
					posy -= sizeY;
					// Below -120 means the second row at -70 is also used up: going from -70 to
					// -190 starts a new page shifted right by 550.
					if(posy < - sizeY)
					{
						allPage ++;
						px = ((3 * sizeX)/ -2) + ((allPage - 1) * pageSize);
						posy = py;
					}
				}

				cnt++;
			}
		}
		else
		{
			foreach(string multiStamp in multiStamps)
			{
				temp_AllPage = allPage;

				GameObject iconObj = Instantiate(stampObjectOrigin, transform.position, Quaternion.identity) as GameObject;

				iconObj.transform.parent = stampsIconParent.transform;
				iconObj.transform.localScale = Vector3.one;
				iconObj.transform.localPosition = new Vector3(px, posy, 0);
				iconObj.SetActive(true);

				iconObj.GetComponent<UISprite>().spriteName = multiStamp;

				BtlUiStampIcon stampIcon = iconObj.GetComponent<BtlUiStampIcon>();
				stampIcon.multiStampType = (MultiStampType)cnt;
				stampIcons.Add(stampIcon);

				px += sizeX;
				if(px > ((3 * sizeX)/ 2) + ((allPage - 1) * pageSize))
				{
					px = ((3 * sizeX)/ -2) + ((allPage - 1) * pageSize);
					posy -= sizeY;
					if(posy < - sizeY)
					{
						allPage ++;
						px = ((3 * sizeX)/ -2) + ((allPage - 1) * pageSize);
						posy = py;
					}
				}

				cnt++;
			}
		}

        // Drops the page bump made after the last icon when that icon exactly fills a page. With
        // 16 stamps the loop ends with allPage at 3, but the last iteration recorded 2, so the
        // empty third page is discarded.
        allPage = temp_AllPage;

		// With one page there is nothing to slide to, so both arrows are hidden.
		if(allPage == 1)
		{
			rightButton.gameObject.SetActive(false);
			leftButton.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Runs on every client and shows the stamp together with the sender's user id.
	/// </summary>
	[PunRPC]
	private void MultiStampIconPopRPC(string type, string userId )
	{
		Debug.Log ("++ MultiStampIconPopRPC userId : " + userId + ", type : " + type);
		BattleUIManager.Instance.MultiStampPop( type, userId);
	}

	/// <summary>
	/// The user id is only logged here; the arena pop receives just the stamp name.
	/// </summary>
	[PunRPC]
	private void ArenaStampIconPopRPC(string type, string userId )
	{
		Debug.Log ("++ ArenaStampIconPopRPC userId : " + userId + ", type : " + type);
		BattleUIManager.Instance.ArenaStampPop( type);
	}

	private void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
	}

	/// <summary>
	/// Photon routes the call by a method-name string, so these RPC names must match the handler
	/// methods above.
	/// </summary>
	public void StampIconPop(string type)
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("stamp");

		if (SingletonMonoBehaviour<GameDataManager>.Instance.battleMode == GameDataManager.BattleMode.Arena) {
			GetComponent<PhotonView> ().RPC ("ArenaStampIconPopRPC", PhotonTargets.All, type, SingletonMonoBehaviour<GameDataManager>.Instance.UserId.ToString ());
		} else {
			GetComponent<PhotonView> ().RPC ("MultiStampIconPopRPC", PhotonTargets.All, type, SingletonMonoBehaviour<GameDataManager>.Instance.UserId.ToString ());
		}
	}

	public void StampPageSlideRight()
	{
		StampPageSlide(true);
	}

	public void StampPageSlideLeft()
	{
		StampPageSlide(false);
	}

	/// <summary>
	/// Pages wrap around: right from the last page returns to 1, and left from page 1 goes to
	/// allPage. Moving the parent to -(page - 1) * 550 cancels the per-page offset given to the
	/// icons, so the chosen page sits at x = 0.
	/// </summary>
	public void StampPageSlide(bool isRight)
	{
		if(isWait) return;

		// Locks input before the tween starts, so taps and further slides cannot land mid-move.
		SetSkillButtonsDrag(true);

		if(isRight)
		{
			if(page < allPage) page ++;
			else page = 1;
		}
		else
		{
			if(page > 1)page --;
			else page = allPage;
		}

		iTween.MoveTo(stampsIconParent, iTween.Hash
			(
				"x", (page - 1) * -pageSize,
				"time", 0.3f,
				"islocal", true,
				"easeType", iTween.EaseType.linear
			));
		// Input unlocks 0.4 s later, just after the 0.3 s tween ends.
		Invoke("WaitReturn",0.4f);
	}
	/// <summary>
	/// Sets isWait and switches icon colliders to the opposite of isAct. The arrow colliders are
	/// switched inside the icon loop, so they change only when at least one icon exists.
	/// </summary>
	private void SetSkillButtonsDrag(bool isAct)
	{
		isWait = isAct;
		foreach(BtlUiStampIcon stampIcon in stampIcons)
		{
			if(isAct)
			{
				stampIcon.SetCollider(false);
				leftButton.enabled = false;
				rightButton.enabled = false;
			}
			else
			{
				stampIcon.SetCollider(true);
				leftButton.enabled = true;
				rightButton.enabled = true;
			}
		}
	}
	private void WaitReturn()
	{
		SetSkillButtonsDrag(false);
	}
}
