/*
 * Plays the gacha reveal. Setup loads the result images for units and items from asset bundles and
 * builds gachaEffDatas with one display record per result. It then downloads the movie and effect
 * bundles and starts IE_StartGachaEffect for the first result. Each reveal ends in an eight-second
 * window where a tap or the timeout calls EffectEnd, which starts IE_NextGachaEffect for the next
 * result or loads the result scene after the last. The reveal coroutines share gacha_eff_step, the
 * previous tier and the line and shine effect objects, so IE_NextGachaEffect needs
 * IE_StartGachaEffect to have created those effects first.
 */
using System.Collections;
using System.Collections.Generic;
using CriMana;
using UnityEngine;


//************************
//ガチャ演出処理
//************************
public class GachaResultEffectSceneState : MonoBehaviour
{

    /// <summary>
    /// Display record for one result, built from unit or item data in Setup and read by
    /// SetupGachaDataUI and the reveal coroutines.
    /// </summary>
    public class GachaEffUnitData{
        public Texture mainTexture;
        public string name;
        public int element;
        public int rare;
        public bool isNew;
        public int max_rarity;
        public int is_premium;
        public bool isItem;
    };



    //************************ 変数
	[Header("----- 出現ガチャ表示関連 -----")]
	public UIWidget viewGroup;
	public GameObject imgNewIcon;
	public GameObject starGroup;
	public List<GameObject> imgStars;
	public UIGrid starGrid;
	public UISprite imgElement;
	public UILabel lblName;
	public UILabel lblNameAcce;
	public UITexture unitTexture;
	public Animation animStart;

    [Header("----- エフェクト関連 -----")]
    public Transform effectGroup;

    //星4確定演出関連

    [Header("----- 星4確定演出関連 -----")]
    public GameObject sphereEffect;

    /// <summary>
    /// Camera object shaken by IE_ShowPremiumEffect.
    /// </summary>
    public GameObject effectCameraObj;

    /// <summary>
    /// Effect objects kept across reveals so IE_NextGachaEffect can fade, reset or replace them;
    /// the light ball is created by the first IE_NextGachaEffect call and reset by later ones.
    /// </summary>
    GameObject eff10LightBall;
    GameObject effLineParts;
    GameObject effShineParts;

    //ムービー演出
    [Header("----- ムービー関連 -----")]
    public CriManaMovieControllerForUI criManaMovieCtrl;


    /// <summary>
    /// Turned on by the load callbacks in Setup.
    /// </summary>
    public GameObject skipButton;


    //その他変数
    GameDataManager gdm;
	
    int stepCount ;
    /// <summary>
    /// One record per result, in the order the load callbacks add them.
    /// </summary>
    List<GachaEffUnitData> gachaEffDatas;
    /// <summary>
    /// Highest rarity among all results; it sets the tier of the shared background effects, the
    /// opening sound and the element light.
    /// </summary>
    int rare_max;
    /// <summary>
    /// Element of the first unit result; it stays 0 when there are no units.
    /// </summary>
    int first_element;
    /// <summary>
    /// True only during the wait after each reveal, when a tap may move on.
    /// </summary>
    bool isEffectEnd;
    /// <summary>
    /// Index into gachaEffDatas of the result on screen.
    /// </summary>
    int gacha_eff_step;
    int old_gacha_rare;
    /// <summary>
    /// Star tier of the result last shown, which IE_NextGachaEffect compares to decide whether to
    /// reuse or replace the line and shine effects.
    /// </summary>
    int old_gacha_rare_unit;

    /// <summary>
    /// Taps closer together than this many seconds count as a double tap and do not advance.
    /// </summary>
    float delay2Clicks = 0.2f;
    float lastClickTime;

    /// <summary>
    /// The running reveal coroutine, stopped by EffectEnd and OnDoubleTapWindow before moving on.
    /// </summary>
    Coroutine playCoroutine;
    /// <summary>
    /// Stops the reveal from starting twice when both the unit load and the item load succeed.
    /// </summary>
    bool isEffectStarted;

    /// <summary>
    /// Set to 1 when any unit result has is_premium 1, which enables the premium effect roll.
    /// </summary>
    int isPremiumFlag;

    /// <summary>
    /// Effect bundles loaded by ConstructToBundleLoad before the reveal starts; every effect name
    /// this class creates is in this list.
    /// </summary>
    List<string> otherEffectNames=new List<string>{
        "egac0011",
        "egac0012",
        "egac0013",
        "egac0021",
        "egac0022",
        "egac0023",
        "egac0031",
        "egac0032",
        "egac0033",
        "egac0041",
        "egac0051",
        "egac0052",
        "egac0053",
        "egac0061",
        "egac0062",
        "egac0063",
        "egac0071",
        "egac0072",
        "egac0081",
        "egac0082",
        "egac0083",
        "egac0084",
        "egac0085",
        "egac0086",
        "egac0087",
        "egac0088",
        "egac0091",
        "egac0101",
        "egac0102",
        "egac0111",
        "egac0112",
        "egac0113",
        "egac0121",
        "egac0122",
        "egac0123",
        "egac2011",
        "egac2012",
        "egac2013",
        "egac2071",
        "egac2072",
        "egac2073",
    };

    //************************ 初期化
    private void Start()
    {
        SingletonMonoBehaviour<HeaderFooterManager>.Instance.DisplayHf(false);

        Setup();

        SingletonMonoBehaviour<SoundManager>.Instance.ChangeSystemAisac("mypage","Volume",0.9f);
	}
	
    // Update is called once per frame
    void Update()
    {
    }

    //***************************** ガチャ演出セットアップUI
    void SetupGachaDataUI(GachaEffUnitData data)
    {
        unitTexture.mainTexture=data.mainTexture;

        lblName.text=data.name;

        imgElement.spriteName="element_"+data.element;
        imgNewIcon.gameObject.SetActive(data.isNew);

        // Shows the first max_rarity stars and fills the first rare of them. For example, rare 3
        // with max_rarity 5 gives three filled stars and two empty ones and hides the rest.
        // max_rarity must not exceed imgStars.Count.
        for(int i=0;i<data.max_rarity;i++)
        {
            imgStars[i].SetActive(true);
            if(i<data.rare){
                imgStars[i].GetComponent<UISprite>().spriteName="star";
            }else{
                imgStars[i].GetComponent<UISprite>().spriteName="star_back";
            }
        }
        for( int i = data.max_rarity; i < imgStars.Count; i++ )
            imgStars[i].SetActive( false );
					
        // Lays the visible stars out again, since the count of active stars changes per result.
        starGrid.repositionNow = true;

        // Units show the element and the normal name label; items have no element and use their
        // own name label.
        imgElement.gameObject.SetActive(true);
        lblNameAcce.gameObject.SetActive(false);
        lblName.gameObject.SetActive(true);
        if (data.isItem)
        {
            imgElement.gameObject.SetActive(false);
            lblNameAcce.text=data.name;
            lblNameAcce.gameObject.SetActive(true);
            lblName.gameObject.SetActive(false);        
        }
    }

    //****************************** セットアップ
    void Setup()
    {
        gdm = SingletonMonoBehaviour<GameDataManager>.Instance;

        // Reveals start from the first result.
        gacha_eff_step=0;

        // The result panel stays invisible while loading.
        viewGroup.alpha = 0;

        // ガチャ画像ロード
        gachaEffDatas = new List<GachaEffUnitData>();

        // The connecting indicator stays up until a load callback removes it.
        SingletonMonoBehaviour<ConnectingManager>.Instance.Draw();

        // Units and items load as separate bundle sets; whichever success path finishes first
        // starts the reveal, and only once.
        if( gdm.gachaUnits.Count > 0 )
        {
            // AssetBundle
            string[]	strUnitArray = new string[gdm.gachaUnits.Count];
            // Paths are kept in result order so index i matches gdm.gachaUnits[i] when textures
            // are read back.
            for ( int i = 0; i < gdm.gachaUnits.Count; i++ )
            {
                ResUserUnit data = gdm.gachaUnits[i];
                strUnitArray[i] = AssetBundlePath.GetUnitPath( data.unit_id );
            }

            // 画像ロード
            AssetBundleManager.Instance.LoadAssetBundle( strUnitArray, (_isSuccess, _error) =>
            {
                if ( _isSuccess )
                {
                    for( int i=0;i<gdm.gachaUnits.Count;i++)
                    {
                        ResUserUnit data=gdm.gachaUnits[i];
                        MasterUnit.Param param=SingletonMonoBehaviour<MasterDataManager>.Instance.GetUnit(data.unit_id);
                        Texture tex=AssetBundleManager.Instance.GetAsset<Texture>(strUnitArray[i],"image_full");

                        GachaEffUnitData newData=new GachaEffUnitData();
                        newData.mainTexture=tex;
                        newData.name=param.name;
                        newData.rare=param.rarity;
                        newData.element=param.elements;
                        newData.isNew=data.isNew;
                        newData.is_premium=data.is_premium;
                        newData.isItem=false;
                        List<MasterUnit.Param> unit_param_list=SingletonMonoBehaviour<MasterDataManager>.Instance.GetUnitWithGroupId(param.group_id);

                        // max_rarity comes from the third entry of the unit's group list, so a
                        // group needs at least three entries.
                        newData.max_rarity=unit_param_list[2].rarity;

                        if(rare_max<param.rarity){
                            rare_max=param.rarity;
                        }
                        // Only the first unit sets first_element.
                        if(i==0){
                            first_element=param.elements;
                        }

                        if(data.is_premium==1){
                            isPremiumFlag=1;
                        }
                        gachaEffDatas.Add(newData);
                    }

                    List<string> movieNames=new List<string>();
                    movieNames.Add("Movie/egac0000");
                    // The movie, and then the effect bundles, must finish loading before the
                    // reveal can start.
                    AssetBundleManager.Instance.DownloadMovie(movieNames,null,()=>{
                        SingletonMonoBehaviour<EffectManager>.Instance.ConstructToBundleLoad(otherEffectNames,()=>{
                            if(isEffectStarted) return;
                            isEffectStarted=true;
                            // ロード終了
                            SingletonMonoBehaviour<ConnectingManager>.Instance.Destroy();

                            skipButton.SetActive(true);
                            playCoroutine=StartCoroutine(IE_StartGachaEffect());  
                         });
                    });
                }
                else
                {
                    // On failure no unit records are added, and the skip button lets the user
                    // leave.
                    Debug.Log( "ロード失敗 : " + _error );
                    SingletonMonoBehaviour<ConnectingManager>.Instance.Destroy();                    
                    skipButton.SetActive(true);
                }
            } );
        }
        //アイテム系の処理
        if ( gdm.gachaItem.Count > 0 )
        {
            // AssetBundle
            string[]	strItemArray = new string[gdm.gachaItem.Count];
            for ( int i = 0; i < gdm.gachaItem.Count; i++ )
            {
                GachaItem data = gdm.gachaItem[i];
                ItemData item_data=ItemData.GetItemData(data.itemType,data.itemId);
                // Type 15 items take their icon id from ticket_icon_id, and other types use their
                // own item id. The load callback repeats this choice so that the file names match
                // these paths.
                int item_icon_id=data.itemType==15 ? item_data.ticket_icon_id : data.itemId;
                strItemArray[i] = AssetBundlePath.GetItemImgPath(data.itemType, item_icon_id );

            }
            // 画像ロード
            AssetBundleManager.Instance.LoadAssetBundle( strItemArray, (_isSuccess, _error) =>
            {
                if ( _isSuccess )
                {
                    for( int i=0;i<gdm.gachaItem.Count;i++)
                    {
                        GachaItem data=gdm.gachaItem[i];
                        ItemData item_data=ItemData.GetItemData(data.itemType,data.itemId);
                        
                        int item_icon_id=data.itemType==15 ? item_data.ticket_icon_id : data.itemId;

                        // The file name is built from the same type and icon id as the bundle path
                        // at this index.
                        string fileName = AssetBundlePath.GetItemFileName(data.itemType,item_icon_id);

                        Texture tex=AssetBundleManager.Instance.GetAsset<Texture>(strItemArray[i],fileName);

                        GachaEffUnitData newData=new GachaEffUnitData();
                        newData.mainTexture=tex;
                        newData.name=item_data.name;
                        newData.rare=item_data.rarity;
                        newData.element=0;
                        newData.isNew=data.isNew;
                        // Items never count as premium, and their max_rarity equals their rarity,
                        // so all their stars are filled.
                        newData.is_premium=0;
                        newData.max_rarity = item_data.rarity;
                        newData.isItem=true;
                        if(rare_max<item_data.rarity){
                            rare_max=item_data.rarity;
                        }
                        gachaEffDatas.Add(newData);
                    }
                    List<string> movieNames=new List<string>();
                    movieNames.Add("Movie/egac0000");
                    AssetBundleManager.Instance.DownloadMovie(movieNames,null,()=>{
                        SingletonMonoBehaviour<EffectManager>.Instance.ConstructToBundleLoad(otherEffectNames,()=>{                    
                            // ロード終了
                            SingletonMonoBehaviour<ConnectingManager>.Instance.Destroy();                
                            //演出開始
                            if(isEffectStarted) return;
                            isEffectStarted=true;
                            skipButton.SetActive(true);
                            playCoroutine=StartCoroutine(IE_StartGachaEffect());  
                            });
                    });
                }
                else
                {
                    // On failure no item records are added.
                    Debug.Log( "ロード失敗 : " + _error );
                    SingletonMonoBehaviour<ConnectingManager>.Instance.Destroy();
                }
            } );
        }
    }

    //ガチャ演出開始
    IEnumerator IE_StartGachaEffect()
    {
        isEffectEnd=false;

        yield return null;

        Debug.Log("++ effect start!!");

        // The first reveal shows gachaEffDatas[0], since Setup set the step to 0, so at least one
        // record must exist.
        GachaEffUnitData data=gachaEffDatas[gacha_eff_step];

        int gacha_type=gdm.selectGacha.amount_type==(int)MasterGacha.Param.AmountType.SkyGoldAndFreeSkyGold ? 0:1;

        // 2 when the gacha is paid in Zeny; otherwise 0 for unit-discharging gachas and 1 for the
        // rest. It picks which set of unit effects plays.
        int gacha_get_type=gdm.selectGacha.amount_type==(int)MasterGacha.Param.AmountType.Zeny ? 2:(gdm.selectGacha.discharge_item_type==(int)MasterGacha.Param.DischargeItemType.Unit ? 0 :1);                                                     
        // Tiers: rarity 5 and above gives 2, 3 and 4 give 1, and lower gives 0. For example, a
        // ten-pull whose best result is rarity 5 but whose first result is rarity 3 uses tier 2
        // for the background, sound and element light and tier 1 for the line and shine effects.
        int get_unit_rare=rare_max>=5 ? 2 : (rare_max>=3 ? 1: 0) ;

        int get_unit_rare_one=data.rare>=5 ? 2 : (data.rare>=3 ? 1: 0) ;

        // Selects one of eight element lights by the first result's element: the top tier always uses
        // the last, element 0 uses index 6, else element-1, e.g. element 3 gives index 2.
        int get_unit_element=get_unit_rare==2 ? 7 : (first_element==0 ? 6 : first_element-1) ;

        // More than one result counts as a multi-pull and adds an extra light effect.
        bool isGacha10=gachaEffDatas.Count>1;
        
        old_gacha_rare=get_unit_rare;
        old_gacha_rare_unit=get_unit_rare_one;

        SetupGachaDataUI(data);        

        //動画演出開始
        string moviePath=CriWare.installTargetPath +"/Movie/egac0000.usm";
        // Plays the shared movie from the CriWare install path, then waits until it is playing or
        // has failed so that the effects start together with the movie.
        criManaMovieCtrl.player.SetFile(null,moviePath);
        criManaMovieCtrl.Play();

        while(criManaMovieCtrl.player.status!=CriMana.Player.Status.Playing && criManaMovieCtrl.player.status!=CriMana.Player.Status.Error){
            yield return null;
        }

        yield return null;

        //背景演出
        string se_cue=get_unit_rare==0 ? "gacha01_01" : (get_unit_rare==1 ? "gacha02_01" : "gacha03_01" );

        SingletonMonoBehaviour<SoundManager>.Instance.PlayEventSe(se_cue,false);


        // A premium result always gets the sphere effect when gachaTicketExUnit is set. Otherwise
        // Random.Range(0,1000) returns 0 to 999, so 701 of 1000 rolls pass.
        if(isPremiumFlag==1){
            if(gdm.gachaTicketExUnit){
                StartCoroutine(IE_ShowPremiumEffect());
            }else{
                int val= UnityEngine.Random.Range(0,1000);
                if(val<=700){
                     StartCoroutine(IE_ShowPremiumEffect());
                }
            }
        }



        //アイテム関係なく表示するエフェクト
        if(!data.isItem){
            // egac0041 plays only for units, while egac0091 plays for every result.
            SingletonMonoBehaviour<EffectManager>.Instance.CreateBishamonEffect("egac0041",new Vector3(0,0,0),effectGroup);
        }
        SingletonMonoBehaviour<EffectManager>.Instance.CreateBishamonEffect("egac0091",new Vector3(0,0,0),effectGroup);



        //アイテムの種類で変わる部分

        if(!data.isItem){//ユニットの場合
            {
                // The effect set is chosen by gacha_get_type and indexed by the pull's tier.
                if(gacha_get_type==0){
                    string[] rareEffNames={"egac0021","egac0022","egac0023"};
                    SingletonMonoBehaviour<EffectManager>.Instance.CreateBishamonEffect(rareEffNames[get_unit_rare],new Vector3(0,0,-0.1f),effectGroup);    

                }else if(gacha_get_type==1){
                    string[] rareEffNames={"egac0011","egac0012","egac0013"};    
                    SingletonMonoBehaviour<EffectManager>.Instance.CreateBishamonEffect(rareEffNames[get_unit_rare],new Vector3(0,0,-0.1f),effectGroup);    

                }else {
                    string[] rareEffNames={"egac0031","egac0032","egac0033"};
                    SingletonMonoBehaviour<EffectManager>.Instance.CreateBishamonEffect(rareEffNames[get_unit_rare],new Vector3(0,0,-0.1f),effectGroup);    

                }

                // These two sets are indexed by gacha_get_type, not by tier.
                string[] WkEffNames={"egac0052","egac0051","egac0053"};
                SingletonMonoBehaviour<EffectManager>.Instance.CreateBishamonEffect(WkEffNames[gacha_get_type],new Vector3(0,0,0),effectGroup);

                string[] WkcircleEffNames={"egac0063","egac0062","egac0061"};
                SingletonMonoBehaviour<EffectManager>.Instance.CreateBishamonEffect(WkcircleEffNames[gacha_get_type],new Vector3(0,0,0),effectGroup);    

                // Tier 0 has no dual circle, so the index is the tier minus one.
                if(get_unit_rare>0)
                {
                    string[] dualCircleEffNames={"egac0071","egac0072"};
                    GameObject eff_dual_circle=SingletonMonoBehaviour<EffectManager>.Instance.CreateBishamonEffect(dualCircleEffNames[get_unit_rare-1],new Vector3(0,0,0.1f),effectGroup);
                }
            }
        }else{//アイテムの場合
            { 
                // Item effects are indexed by the pull's overall tier.
                string[] rareEffNames={"egac2011","egac2012","egac2013"};    
                SingletonMonoBehaviour<EffectManager>.Instance.CreateBishamonEffect(rareEffNames[get_unit_rare],new Vector3(0,0,-0.1f),effectGroup);    

                SingletonMonoBehaviour<EffectManager>.Instance.CreateBishamonEffect("egac0062",new Vector3(0,0,0),effectGroup);

                string[] WkcircleEffNames={"egac2071","egac2072","egac2073"};
                GameObject itemCircleLight=  SingletonMonoBehaviour<EffectManager>.Instance.CreateBishamonEffect(WkcircleEffNames[get_unit_rare],new Vector3(0,0,0),effectGroup);    
            }
        }

        //属性演出
        string[] lightNames={"egac0081","egac0082","egac0083","egac0084","egac0085","egac0086","egac0087","egac0088"};
        SingletonMonoBehaviour<EffectManager>.Instance.CreateBishamonEffect(lightNames[get_unit_element],new Vector3(0,0,-0.15f),effectGroup);

        //10連演出の場合(左下に表示される光のやつ)
        if(isGacha10){
            SingletonMonoBehaviour<EffectManager>.Instance.CreateBishamonEffect("egac0101",new Vector3(0,0,0),effectGroup);
        }

        //出現演出終了待ち
        yield return new WaitForSeconds(7.583f);


        //全体で共通（はず）

        //星光線
        string[] linePartsNames={"egac0111","egac0112","egac0113"};
        // The line and shine effects use the shown result's own tier and are kept so
        // IE_NextGachaEffect can fade or reuse them.
        effLineParts= SingletonMonoBehaviour<EffectManager>.Instance.CreateBishamonEffect(linePartsNames[get_unit_rare_one],new Vector3(0,0,0),effectGroup);  
        yield return new WaitForSeconds(0.417f);

        if(data.is_premium==1)
        {
        SingletonMonoBehaviour<SoundManager>.Instance.PlayBtlSe("kira05_01");
        }else{
       SingletonMonoBehaviour<SoundManager>.Instance.PlayEventSe("eroop01_01",false);
        }

        //シュワシュワ
        string[] shinePartsNames={"egac0121","egac0122","egac0123"};
        effShineParts=  SingletonMonoBehaviour<EffectManager>.Instance.CreateBishamonEffect(shinePartsNames[get_unit_rare_one],new Vector3(0,0,0),effectGroup );    

        //UI部分の演出
        animStart.Play();
       
        yield return new WaitForSeconds(1.0f);

        // Opens the tap window; if nobody taps within eight seconds, the coroutine advances by
        // itself.
        isEffectEnd=true;

        Debug.Log("++ effect end");

        yield return new WaitForSeconds(8);

        isEffectEnd=false;
        EffectEnd();


    }

    /// <summary>
    /// Runs beside the reveal rather than in playCoroutine, so EffectEnd and a double tap do not
    /// stop it. After three seconds it shows the sphere and plays the sound, and a second later it
    /// shakes the effect camera by 0.08 in x and y for five seconds.
    /// </summary>
    IEnumerator IE_ShowPremiumEffect(){

        yield return new WaitForSeconds(3.0f);

        sphereEffect.SetActive(true);

        SingletonMonoBehaviour<SoundManager>.Instance.PlayBtlSe("kira05_01");

        yield return new WaitForSeconds(1f);

        iTween.ShakePosition(effectCameraObj,iTween.Hash("x",0.08f,"y",0.08f,"time",5f));

    }

    //ガチャ演出２回目以降
    IEnumerator IE_NextGachaEffect()
    {
        isEffectEnd = false;
        // Moves to the next result; EffectEnd starts this coroutine only when a result remains.
        gacha_eff_step++;

        GachaEffUnitData data=gachaEffDatas[gacha_eff_step];

        int get_unit_rare=data.rare>=5 ? 2 :(data.rare>=3 ? 1: 0) ;


        //想定（絶対回転してはいけない）光の星にパワーブラシを当てる
        BishamonEffect be_line=effLineParts.GetComponent<BishamonEffect>();
        BishamonEffect be_shine=effShineParts.GetComponent<BishamonEffect>();

        // Fades the panel and the line and shine effects to zero over 15 frames. The first frame
        // gives 14/15, about 0.93, and the last gives 0, so the UI can be refilled unseen.
        int now_count=0;
        int max_count=15;


        //ゆっくり消すように、イーズインする
        while(now_count<max_count)
        {
            float val=(float)(now_count+1)/(float)max_count;
            float scale_val=1.0f-val;

            viewGroup.alpha=1.0f-val;

            be_line.ColorScale=new Vector4(1.0f,1.0f,1.0f,1.0f-val);
            be_shine.ColorScale=new Vector4(1.0f,1.0f,1.0f,1.0f-val);


            yield return null;

            now_count++;

        }


        //処理上は描画してない状態なので、値を更新する
        SetupGachaDataUI(data);

        //光球
        BishamonEffect be;

        // The light ball is created on the first call and reset on later ones.
        if(eff10LightBall!=null){
            be=eff10LightBall.GetComponent<BishamonEffect>();
            be.ResetEffect();
        }else{

                    
        eff10LightBall = SingletonMonoBehaviour<EffectManager>.Instance.CreateBishamonEffect("egac0102",new Vector3(0,0,0),effectGroup);  

        }
        yield return new WaitForSeconds(0.25f);

        //星エフェクト飛ばす場合と、そうでない場合にジャンプ

        if(old_gacha_rare_unit==get_unit_rare)
        {

            // Same tier as the last result: the faded effect is restored to full alpha and
            // restarted. A different tier creates a new effect from that tier's name.
            be=  effLineParts.GetComponent<BishamonEffect>();
            be.ColorScale=new Vector4(1,1,1,1);

            be.ResetEffect();
        }else{

            string[] linePartsNames={"egac0111","egac0112","egac0113"};
            effLineParts= SingletonMonoBehaviour<EffectManager>.Instance.CreateBishamonEffect(linePartsNames[get_unit_rare],new Vector3(0,0,0),effectGroup); 
            
        }

        yield return new WaitForSeconds(0.2f);

        if(data.is_premium==1)
        {
        SingletonMonoBehaviour<SoundManager>.Instance.PlayBtlSe("kira05_01");
        }else{
        SingletonMonoBehaviour<SoundManager>.Instance.PlayEventSe("eroop01_01",false);
        }


        if(old_gacha_rare_unit==get_unit_rare)
        {
            // Same rule as for the line effect.
            be=  effShineParts.GetComponent<BishamonEffect>();
            be.ColorScale=new Vector4(1,1,1,1);

            be.ResetEffect();

        }else{

            string[] shinePartsNames={"egac0121","egac0122","egac0123"};
            effShineParts=  SingletonMonoBehaviour<EffectManager>.Instance.CreateBishamonEffect(shinePartsNames[get_unit_rare],new Vector3(0,0,0),effectGroup );    
            
        }

        // Both tier fields now hold this result's tier for the next comparison.
        old_gacha_rare=get_unit_rare;
        old_gacha_rare_unit=get_unit_rare;
        animStart.Play();

        // Waits a single frame, and only when the animation is playing.
        if(animStart.isPlaying)
        {
            yield return null;
        }

        //ちょこっと待つ
        yield return new WaitForSeconds(1.0f);

        // Same eight-second tap window as the first reveal.
        isEffectEnd=true;
        yield return new WaitForSeconds(8);

        isEffectEnd=false;
        EffectEnd();
    }

    void EffectEnd()
    {
        // Stops the current reveal so that its own timeout cannot call EffectEnd again.
        if ( playCoroutine != null )
        {
            StopCoroutine( playCoroutine );
            playCoroutine = null;
        }

        // Advances while results remain: with ten results, step 8 starts step 9, and at step 9 the
        // result scene loads.
        if ( ( gachaEffDatas.Count>1 ) && ( gacha_eff_step < gachaEffDatas.Count-1  ) )
            playCoroutine=StartCoroutine( IE_NextGachaEffect() );
        else
        {
            SingletonMonoBehaviour<SoundManager>.Instance.StopEventSe();
            // 次のシーンに移行する
            SceneControl.Load( SceneType.GachaResult, true);
        }
    }
	
	public void OnTapWindow()
	{
		// Taps advance only during the window opened after each reveal.
		if( isEffectEnd )
		{
			Debug.Log("OnTapWindow");
			isEffectEnd = false;
			EffectEnd();
		}
	}

    //スキップボタンを押したとき
    public void OnSkipButton()
    {
        // Goes straight to the result scene from any point and stops only the event sound.
        SingletonMonoBehaviour<SoundManager>.Instance.StopEventSe();
    	SceneControl.Load( SceneType.GachaResult, true);
    }
	
	// ダブルタップしたときの処理
	public void OnDoubleTapWindow()
	{
        // Stops the reveal first so that it starts no further step before the scene loads.
        if ( playCoroutine != null )
        {
            StopCoroutine( playCoroutine );
            playCoroutine = null;
        }
        SingletonMonoBehaviour<SoundManager>.Instance.StopEventSe();

        SceneControl.Load( SceneType.GachaResult, true);
	}

	public void OnClickCallback () {
		// A tap within 0.2 s of the previous one starts no check; any other tap starts a check
		// that runs 0.2 s later. For example, with taps at 1.00 s and 1.10 s, the check from the
		// first tap runs at 1.20 s, finds 0.10 s since the last tap and does nothing, so a double
		// tap never advances.
		if( (Time.time - lastClickTime) < delay2Clicks )  { // Time.time は単位：秒
			// ダブルクリック
		} else {
			StartCoroutine( IE_OnClickCoroutine() );
		}
		// Recorded after the comparison so the next tap is measured against this one.
		lastClickTime = Time.time;	
	}
	IEnumerator IE_OnClickCoroutine() {
		// Calls OnTapWindow only if no later tap came within the last 0.2 s.
		yield return new WaitForSeconds(delay2Clicks);
	
		if( (Time.time - lastClickTime) < delay2Clicks )  { // Time.time は単位：秒
			// ダブルクリック
		} else {
			OnTapWindow();
		}
	
	}
}
