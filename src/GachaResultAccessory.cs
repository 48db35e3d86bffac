/*
 * Shows one accessory result. Set fills the icon sprite, the new badge and the rarity stars from
 * master data and keeps the record. OnButton passes that record to the callback given to Set.
 * Start assigns the accessory atlas that the sprite names refer to.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class GachaResultAccessory : MonoBehaviour
{
	// -------------------------------------------------- // 変数

	public List<GameObject>		stars = new List<GameObject>();

	public UISprite				imgAccessory;
    public GameObject imgNew;
    public UIGrid StarGrid;
	
	ResUserAccessory	data;
	Action<ResUserAccessory>	callback;

	// -------------------------------------------------- // 初期化

	void Start()
	{
		imgAccessory.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.acceListAtlas;
    }

    void Update()
    {
    }

	// -------------------------------------------------- // パブリック関数

	public void Set( ResUserAccessory _data, Action<ResUserAccessory> _callback = null )
	{
		// A null callback keeps any callback stored by an earlier Set call.
		if( _callback != null )
			callback = _callback;

		
		data = _data;

		MasterAccessory.Param	param = SingletonMonoBehaviour<MasterDataManager>.Instance.GetAccessory( _data.accessory_id );

		// D3 pads the id to three digits, so id 7 gives mg_007.
		imgAccessory.spriteName = "mg_" + _data.accessory_id.ToString("D3");
		imgNew.SetActive( _data.isNew );

        // Shows the first rarity stars and hides the rest, so rarity must not exceed stars.Count.
        for ( int i = 0; i < param.rarity; i++ )
			stars[i].SetActive( true );
		for ( int i = param.rarity; i < stars.Count; i++ )
			stars[i].SetActive( false );

        StarGrid.repositionNow=true;

    }

	
	public void OnButton()
	{
		if( callback != null )
			callback( data );
	}
}
