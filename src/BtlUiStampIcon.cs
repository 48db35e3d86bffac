/*
 * One stamp icon: it holds the stamp type set by the dialog and, when tapped, sends that type's
 * name to the dialog for broadcasting.
 */
using UnityEngine;

public class BtlUiStampIcon : MonoBehaviour
{
	[SerializeField]
	private BtlUiStampDialog			stampDialog;

	public 	BtlUiStampDialog.ArenaStampType			arenaStampType;
	public	BtlUiStampDialog.MultiStampType			multiStampType;

	[SerializeField]
	private BoxCollider		boxCollider;

	private void Start () 
	{
	}
	private void Update () 
	{
	}

	/// <summary>
	/// The battle mode decides which of the two type fields is sent; the other keeps its default.
	/// </summary>
	public void TapStampIcon()
	{
		if (SingletonMonoBehaviour<GameDataManager>.Instance.battleMode == GameDataManager.BattleMode.Arena) 
		{
			stampDialog.StampIconPop (arenaStampType.ToString ());
		} 
		else
		{
			stampDialog.StampIconPop (multiStampType.ToString ());

		}
	}

	/// <summary>
	/// The dialog turns this off while a page slide runs.
	/// </summary>
	public void SetCollider(bool isAct)
	{
		boxCollider.enabled = isAct;
	}
}
