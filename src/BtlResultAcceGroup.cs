/*
 * Shows a unit's equipped accessory after battle: its icon, element, rarity stars, level,
 * experience and trust. Set fills these from the cached accessory data, adds the server-reported
 * trust gain to that data, and animates the trust label. After 0.8 seconds it calls the callback,
 * whether or not trust rose.
 */
using System;
using System.Collections;
using UnityEngine;

public class BtlResultAcceGroup : MonoBehaviour
{
	public UISprite		imgAcceIcon;	// アクセ画像
	public UISprite		imgElements;	// 属性画像

	public UIGrid		starGrid;		// ★アイコン用のグリッド
	public System.Collections.Generic.List<GameObject> stars;

	public UILabel		lblName;
	public UILabel		lblLv;
	public UISprite		expSlider;
	public UILabel		lblExp;

	public UILabel		lblTrust;		// 信頼ポイント
	public GameObject	objTrustUp;
	public UILabel		lblTrustUp;

	private Action		callback;

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	public void Set( RespUnitStatus unitStatus, Action _callback )
	{
		callback = _callback;
		gameObject.SetActive( true );
		UnitData unitData		= GameDataManager.Instance.userUnit.GetUnitData( unitStatus.unique_unit_id );
		AccessoryData acceData	= GameDataManager.Instance.userAccessory.GetAccessoryData( unitData.equipAcceUniqueId );

		imgAcceIcon.atlas		= GameDataManager.Instance.acceListAtlas;
		imgAcceIcon.spriteName	= "mg_" + acceData.accessoryId.ToString( "D3" );
		imgElements.spriteName	= "element_" + acceData.element.ToString();	// 属性

		for( int i = 0; i < acceData.rare; ++i )
		{
			stars[ i ].SetActive( true );
		}
		for( int i = acceData.rare; i < stars.Count; ++i )
		{
			stars[ i ].SetActive( false );
		}
		starGrid.repositionNow = true;

		lblName.text = acceData.name;
		lblLv.text = acceData.lv.ToString("D3");
		lblExp.text = acceData.exp.ToString();
		expSlider.transform.localScale = new Vector3( acceData.MathNextLvExpPer( false ), 1, 1 );

		lblTrust.text = acceData.trust.ToString("F1");

		objTrustUp.SetActive( false );
		// The gain is the server's to value minus its from value. For example, 40.0 to 45.5 shows
		// +5.5% and adds 5.5 to the cached trust, capped at 100.
		float increaseTrust = unitStatus.to_trust_per_for_accessory - unitStatus.from_trust_per_for_accessory;
		if( increaseTrust > 0.0f )
		{
			objTrustUp.SetActive( true );
			lblTrustUp.text = "+" + increaseTrust.ToString("F1") + "%";
			acceData.trust += increaseTrust;
			if( acceData.trust > 100 )
				acceData.trust = 100;
			StartCoroutine( remainingTrustMoving( unitStatus.from_trust_per_for_accessory, unitStatus.to_trust_per_for_accessory, 0.5f, true ) );
		}

		// This timer starts together with the 0.5-second label animation, so the callback fires
		// after the animation has finished.
		StartCoroutine( ResultAcceTrustUpAction() );
	}

	/// <summary>
	/// 信頼度上昇演出の終了アクション
	/// </summary>
	/// <returns></returns>
	IEnumerator ResultAcceTrustUpAction()
	{
		yield return new WaitForSeconds( 0.8f );
		
		if( callback != null )
			callback();
	}

	IEnumerator remainingTrustMoving( float fast, float last, float time, bool isLast = false )
	{
		lblTrust.text = fast.ToString("F1") + "%";
		// Steps from 90% of the way toward last down to last, in ten steps of time/10 each; from
		// 40 to 50 with time 0.5 the label shows 41, 42 and so on up to 50 over 0.5 seconds.
		float difference = fast - last;
		
		for( float i = 0; i < 10; ++i )
		{
			float tmp = last + difference * ( 10 - i - 1 ) * 0.1f;
			lblTrust.text = tmp.ToString("F1") + "%";
			yield return new WaitForSeconds( time * 0.1f );
		}
		
		if( isLast )
		{
			lblTrust.text = last.ToString("F1") + "%";
		}
	}

	// 終了
	void End()
	{
		gameObject.SetActive( false );
	}
}   // BtlResultAcceGroup
