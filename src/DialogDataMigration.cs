/*
 * 引継ぎダイアログ
 */
using UnityEngine;

/// <summary>
/// Holds the code input field for the migration dialog.
/// </summary>
public class DialogDataMigration : MonoBehaviour
{
	// 連携コード
	public UIInput inputCode;

	// Use this for initialization
	private void Start()
	{
	}
	
	// Update is called once per frame
	private void Update()
	{
		
	}

	// OKボタン
	public void OnOkButton()
	{

	}

	// Cancelボタン------------
	public void OnCancelButton()
	{
	}
}
