/*
 * Runs the arena lobby screen: it plays the intro fade, and on a start request it connects to
 * Photon and searches the room list for an open arena room whose point window covers the player's
 * arena point. When no such room exists it hosts its own two-player room. Once a second player
 * arrives, the two clients swap formations as '@'/'/'-delimited strings over RPCs, each keeping
 * its own units in gdm.battleUnits and the opponent's in gdm.arenaEnemyUnits. The master client
 * then broadcasts GoBattle, which loads the battle scene on every client. The 15-second countdown,
 * the cancel button, leaving the room or the opponent leaving after a match all end in
 * MatchingCancel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ArenaTopController : Photon.MonoBehaviour
{
    [SerializeField]
    private ArenaSceneState arenaSceneState;
    [SerializeField]
    private Fade fade;
    [SerializeField]
    private GameObject MatchingSceneView;

    [SerializeField]
    private GameObject MatchingSceneLabel;
    [SerializeField]
    private GameObject MatchingCancelBtn;

    public Animation animArenaBtnStart;

    public UILabel lblMatchingCancelTime;
    public GameObject MatchingWaitView;
    public GameObject MatchingCompleteView;

    // マッチングキャンセル時間
    private const int MatchingCancelTime = 15;

    // 相手が見つからなかったらfalse
    private bool findOtherUser;

    private GameDataManager gdm;
    private UIWidget alphaSprite;

    private bool isStartAnim;
        
    /// <summary>
    /// Player custom properties built in Arena(); the room properties copy values from it, and
    /// OnCreatedRoom reads it for its log.
    /// </summary>
    private ExitGames.Client.Photon.Hashtable propeties;
    /// <summary>
    /// Set by MattingStart so OnJoinedLobby starts the room search; Arena() clears it so a later
    /// lobby join does not search again.
    /// </summary>
    private bool isStartArena;

    /// <summary>
    /// Frames IE_CheckArena waits before calling Arena(); set to 30 when only the player's own room
    /// was listed.
    /// </summary>
    private int _wait;

    private Coroutine checkArenaCoroutine;

    /// <summary>
    /// True when the room list holds a room whose UserId property matches this player, so Arena()
    /// retries instead of creating a second room.
    /// </summary>
    private bool isMyRoom;

    private int cancelTime;

    private Coroutine cancelCountdownCoroutine;

    /// <summary>
    /// Lets MatchingCancel run once; Arena() clears it at the start of each search.
    /// </summary>
    private bool isMatchingCancel;

    /// <summary>
    /// This player's formation as strings, rebuilt by CreateArenaData before each send.
    /// </summary>
    private ArenaMatchingData arenaData;

    /// <summary>
    /// The opponent's formation, parsed from the string received by RPC.
    /// </summary>
    private ArenaMatchingData matchingArenaData;

    void Start()
    {
        // gdm and alphaSprite are cached here and used later by MattingStart and
        // MatchingSceneViewAlpha, so Start must run before any matching call.
        gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
        alphaSprite = MatchingSceneView.GetComponent<UIWidget>();

        SingletonMonoBehaviour<HeaderFooterManager>.Instance.SetDisableHfBtn(false);

        SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM("system", "arena");

        StartCoroutine(IE_WaitToShowStartAnimAlpha());
    }

    IEnumerator IE_WaitToShowStartAnimAlpha()
    {
        // The screen starts fully covered, then after 0.05 s fades in over 0.35 s; the callback
        // unlocks the scene buttons and plays the start animation at most once, guarded by
        // isStartAnim.
        fade.SetFadeAlpha(1.0f);
        yield return new WaitForSeconds(0.05f);

        fade.FadeIn(0.35f, () =>
        {
            this.arenaSceneState.isBtn = false;

            if (!isStartAnim)
            {
                isStartAnim = true;
                this.animArenaBtnStart.Play();
            }
        });
    }

    /// <summary>
    /// Photon接続
    /// </summary>
    void JoinedLobby()
    {
        // Only opens the Photon connection; the room search starts from OnJoinedLobby once
        // isStartArena is set.
        PhotonNetwork.ConnectUsingSettings("v0.2");
    }

    /// <summary>
    /// Photonに接続時
    /// </summary>
    void OnJoinedLobby()
    {
        Debug.Log("OnJoinedLobby");
        // Only a lobby join that follows MattingStart starts the search, and IE_ArenaSetting waits
        // 0.5 s before reading the room list.
        if (isStartArena)
            StartCoroutine(IE_ArenaSetting());
    }

    /// <summary>
    /// ロビー退出
    /// </summary>
    void OnLeftLobby()
    {
        Debug.Log("<color=red>OnLeftLobby</color>");
    }

    void OnDisconnectedFromPhoton()
    {
        Debug.Log("<color=red>OnDisconnectedFromPhoton</color>");
    }

    /// <summary>
    /// ルーム作成
    /// </summary>
    public void OnCreatedRoom()
    {
        Debug.Log("<color=lime>ルーム作成</color>");
        Debug.Log("++ ArenaClass : " + propeties["ArenaClass"]);
        // The cancel button is hidden in MattingStart and shown again only once this client has
        // created or joined a room.
        MatchingCancelBtn.SetActive(true);
    }

    /// <summary>
    /// ルームを退出したタイミングで呼ばれます
    /// </summary>
    void OnLeftRoom()
    {
        Debug.Log("<color=red>ルーム退出</color>");
        // Leaving the room for any reason ends in MatchingCancel; calls after the first are
        // ignored until Arena() runs again.
        MatchingCancel();
    }

    void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
    {
        Debug.Log("<color=red>他のユーザールーム退室時</color>");      
        // Before a match is made, an opponent leaving is ignored; after MatchingSuccess or
        // SetEnemyUnitsToOther it cancels the matching.
        if(findOtherUser)
            MatchingCancel();
    }

    void OnJoinedRoom()
    {
        Debug.Log("<color=lime>OnJoinedRoom</color>");
        MatchingCancelBtn.SetActive(true);
    }

    // 対戦相手見つかった
    void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        Debug.Log("<color=blue>他のユーザールーム接続時</color>");
        // Runs on the client already in the room when the second player enters, so that side
        // starts the formation exchange.
        MatchingSuccess();
    }

    IEnumerator IE_ArenaSetting()
    {  
        yield return new WaitForSeconds(0.5f);
        CheckArena();
    }

    void MatchingSuccess()
    {
        // First step of the exchange: stops the countdown, closes the room, stores this player's
        // units in gdm.battleUnits and sends the same formation, serialized, to the other client's
        // SetEnemyUnitsToOther.
        ChangeMatchingCompleteView();
     
        //ルームを閉じる
        PhotonNetwork.room.IsOpen = false;

        findOtherUser = true;

        //編成データ
        CreateArenaData();
        gdm.battleUnits = new List<UnitData>();
        foreach (ArenaMatchingUnitData unit in arenaData.unitDatas)
        {
            UnitData unitData = CreateUnitDataToUserData(unit, arenaData.userId, arenaData.nickName);
            gdm.battleUnits.Add(unitData);
        }
            
        string userName = arenaData.nickName;
        string userId = arenaData.userId;
        string userLv = arenaData.userLv;
        // Units are joined with '@' and each unit's ten fields with '/', in the order
        // CreateArenaDataToJoinUser reads them back; e.g. a unit with no accessory and no
        // accessory spheres becomes '101/5/3001/0/0/2/11,12/1,2/7,8/'.
        string unitDatas= string.Empty;
        int count = 0;
        foreach(ArenaMatchingUnitData unit in arenaData.unitDatas)
        {
            if (count > 0)
                unitDatas += "@";
            
            unitDatas = unitDatas + unit.unitId + "/" + unit.unitLv + "/" + unit.uniqueUnitId + "/" + unit.accessoryId + "/" + unit.accessoryLv + "/" + unit.skillNum + "/" + unit.skillIds + "/" + unit.skillTypes + "/" + unit.unitSpheres + "/" + unit.acceSpheres;
            count ++;
        }
     
        // SceneのEasyCallback削除
        SceneControl.easyCallback = null;

        // 自分以外のユーザーに自分のユニットデータを送る
        photonView.RPC("SetEnemyUnitsToOther", PhotonTargets.Others, userName, userId, userLv, unitDatas);
    }

    /// <summary>
    /// Second step, on the joining client: builds its own battle units, parses the sender's string
    /// into gdm.arenaEnemyUnits, stores the opponent id and returns its own serialized formation to
    /// the master client.
    /// </summary>
    [PunRPC]
    void SetEnemyUnitsToOther(string _userName , string _userId, string _userLv,string _unitDatas)
    {
        // 相手のユニットデータを作成
        Debug.Log("++ SetEnemyUnitsToOther  userId : " + _userId + " : userName : " + _userName);
        ChangeMatchingCompleteView();

        // SceneのEasyCallback削除
        SceneControl.easyCallback = null;

        findOtherUser = true;

        //編成データ
        CreateArenaData();
        gdm.battleUnits = new List<UnitData>();
        foreach (ArenaMatchingUnitData unit in arenaData.unitDatas)
        {
            UnitData unitData = CreateUnitDataToUserData(unit, arenaData.userId, arenaData.nickName);
            gdm.battleUnits.Add(unitData);
        }
      
        matchingArenaData = CreateArenaDataToJoinUser(_userName, _userId, _userLv,_unitDatas);
        gdm.arenaEnemyUnits = new List<UnitData>();
        foreach (ArenaMatchingUnitData unit in matchingArenaData.unitDatas)
        {
            Debug.Log("arenaData.nickName "+ arenaData.nickName);
            Debug.Log("arenaData.userId "+ arenaData.userId);
            // Enemy units carry the opponent's user id and name, taken from the parsed data.
            UnitData unitData = CreateUnitDataToUserData(unit, matchingArenaData.userId, matchingArenaData.nickName);
            gdm.arenaEnemyUnits.Add(unitData);
        }

        string userName = arenaData.nickName;
        string userId = arenaData.userId;
        string userLv = arenaData.userLv;
        string unitDatas= string.Empty;
        int count = 0;
        foreach(ArenaMatchingUnitData unit in arenaData.unitDatas)
        {
            if (count > 0)
                unitDatas += "@";
            
            unitDatas = unitDatas + unit.unitId + "/" + unit.unitLv + "/" + unit.uniqueUnitId + "/" + unit.accessoryId + "/" + unit.accessoryLv + "/" + unit.skillNum + "/" + unit.skillIds + "/" + unit.skillTypes + "/" + unit.unitSpheres + "/" + unit.acceSpheres;
            count ++;
        }

        // uint.Parse throws unless the string is a non-negative integer; the sender builds it from
        // its gdm.UserId.
        gdm.matchingUserId = uint.Parse(_userId);
        photonView.RPC("SetEnemyUnitsToMaster", PhotonTargets.MasterClient,userName, userId, userLv, unitDatas);
    
    }

    /// <summary>
    /// Third step, on the master client: parses the joiner's formation into gdm.arenaEnemyUnits,
    /// stores the joiner's id, then tells every client, itself included, to start the battle.
    /// </summary>
    [PunRPC]
    void SetEnemyUnitsToMaster(string _userName , string _userId, string _userLv,string _unitDatas)
    {
        // 敵ユニットデータを作成
        Debug.Log("++ SetEnemyUnitsToMaster  userName : " + _userName);
        matchingArenaData = CreateArenaDataToJoinUser(_userName, _userId, _userLv,_unitDatas);
        gdm.arenaEnemyUnits = new List<UnitData>();
        foreach (ArenaMatchingUnitData unit in matchingArenaData.unitDatas)
        {
            UnitData unitData = CreateUnitDataToUserData(unit, _userId, _userName);
            gdm.arenaEnemyUnits.Add(unitData);
        }
        gdm.matchingUserId = uint.Parse(_userId);
        //試合はじまるよー
        photonView.RPC("GoBattle", PhotonTargets.All);
    }

    // バトル開始コルーチン
    [PunRPC]
    void GoBattle()
    {
        StartCoroutine(GoBattleCoroutine());
    }

    IEnumerator GoBattleCoroutine()
    {
        // Each client waits 1 s and then broadcasts MatchingSuccessRPC to all clients.
        yield return new WaitForSeconds(1);
        photonView.RPC("MatchingSuccessRPC", PhotonTargets.All);
    }

   
    [PunRPC]
    public void MatchingSuccessRPC()
    {
        StartCoroutine(MatchingSuccessRPCCroutine());
    }

    IEnumerator MatchingSuccessRPCCroutine()
    {   
        // After 0.6 s the header and footer are hidden, battle mode is set to Arena and the battle
        // scene loads; gdm.battleUnits and gdm.arenaEnemyUnits must already be filled by the
        // exchange.
        yield return new WaitForSeconds(0.6f);

        SingletonMonoBehaviour<HeaderFooterManager>.Instance.DisplayHf(false);

        SingletonMonoBehaviour<GameDataManager>.Instance.battleMode = GameDataManager.BattleMode.Arena;

        SceneControl.Load(SceneType.Battle, true);
    }


    /// <summary>
    /// マッチング開始
    /// </summary>
    public void MattingStart()
    {
        // Refuses to start when the arena formation holds the same unit_id twice, showing a
        // dialog; empty slots (unit_id <= 0) are skipped, so ids 5, 0, 5 stop at the second 5
        // while 5, 0, 0 passes.
        List<int> unitIds = new List<int>();
        foreach(var f in this.gdm.unitFormation.GetArenaFormation())
        {
            if(f.unit_id <= 0) 
                continue;
            if (unitIds.Contains (f.unit_id)) 
            {
                SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle("同じ魔者が編成されているためアリーナバトルを開始できません。",()=>
                    {
                    });
                return;  
            }
            unitIds.Add(f.unit_id);
        }
        Debug.Log("++ MattingStart");
        // The cancel button stays hidden until a room is created or joined; isStartArena makes
        // OnJoinedLobby run the search once JoinedLobby has connected.
        MatchingCancelBtn.SetActive(false);
        isStartArena = true;
        JoinedLobby();
        MatchingSceneViewAlpha();
    }

    void CheckArena()
    {
        // Any pending search coroutine is stopped first, so only one search waits at a time.
        if (checkArenaCoroutine != null)
        {
            StopCoroutine(checkArenaCoroutine);
            checkArenaCoroutine = null;
        }

        checkArenaCoroutine = StartCoroutine(IE_CheckArena());
    }

    IEnumerator IE_CheckArena()
    {
        // ループ待機カウントを進めて検索不通を回避
        while (_wait != 0)
        {
            // One frame per count: with _wait at 30 the search resumes about 30 frames later, and
            // _wait ends at 0, so the next CheckArena searches at once unless it is reset.
            _wait--;
            yield return null;
        }

        Arena();
    }

    /// <summary>
    /// アリーナの設定
    /// </summary>
    public void Arena () 
    {
        //アリーナメンバー接続データ設定
        isMyRoom = false;
        // Clears flags from the previous attempt: isStartArena so later lobby joins don't restart
        // the search, isMatchingCancel so a cancel takes effect again.
        isStartArena = false;
        isMatchingCancel = false;

        // Reads the room list once: joins the first suitable room, creates this player's own room
        // when none is found, or retries after 30 frames when only its own room is listed.
        Debug.Log("++ Arena Setting");

        PhotonNetwork.autoCleanUpPlayerObjects = false;
        PhotonNetwork.playerName = SingletonMonoBehaviour<GameDataManager>.Instance.NickName;

        int minArenaPoint = 0;
        int maxArenaPoint = 0;
        int arenaClass = gdm.arena.status.classRank;

        MasterArenaClass.Param arenaClassParam = SingletonMonoBehaviour<MasterDataManager>.Instance.GetArenaClassData(arenaClass);
        MasterArenaClass.Param arenaClassParam50 = SingletonMonoBehaviour<MasterDataManager>.Instance.GetArenaClassData(arenaClass + 1);

        // Point window for this player's room runs from 50 below the current class's upgrade_point
        // to 50 above the next class's; e.g. 1000 and 1500 give 950 to 1550, and with no next
        // class the top is 99999.
        minArenaPoint = arenaClassParam.upgrade_point - 50;

        if (arenaClassParam50 == null)
            maxArenaPoint = 99999;
        else
            maxArenaPoint = arenaClassParam50.upgrade_point + 50;

        int arenaPoint = gdm.arena.status.point;
        
        // Values are stored as strings; the room properties copy them, and the search parses
        // MinArenaPoint and MaxArenaPoint back with int.Parse.
        propeties = new ExitGames.Client.Photon.Hashtable()
        {
            {"UserName", gdm.NickName },
            {"UserId", gdm.UserId.ToString() },
            {"ArenaClass", arenaClass.ToString() },
            {"MinArenaPoint", minArenaPoint.ToString() },
            {"MaxArenaPoint", maxArenaPoint.ToString() },
            {"MyArenaPoint", arenaPoint.ToString() }

        };

        //マッチルーム用
        PhotonNetwork.SetPlayerCustomProperties(propeties);

        //ルームオプション
        RoomOptions roomOptions = new RoomOptions()
        {
            IsOpen = true,                    //入室の許可
            IsVisible = true,                 //ロビーからルームが見れるか
            MaxPlayers = 2,                   //定員数
            PlayerTtl = 3000,                 //プレイヤーのオブジェクトの寿命
            EmptyRoomTtl = 3000,               //ルームのオブジェクトの寿命

            CustomRoomProperties = new ExitGames.Client.Photon.Hashtable{

                {"ArenaClass", (string)propeties["ArenaClass"]},
                {"MinArenaPoint", (string)propeties["MinArenaPoint"] },
                {"MaxArenaPoint", (string)propeties["MaxArenaPoint"] },
                {"MyArenaPoint", (string)propeties["MyArenaPoint"] },
                {"UserId", gdm.UserId.ToString() },
            },

            CustomRoomPropertiesForLobby = new[] { "ArenaClass" ,"MinArenaPoint","MaxArenaPoint","MyArenaPoint" ,"UserId"}
        };

        RoomInfo[] lobbyRooms = PhotonNetwork.GetRoomList();

        // With an empty list the loop is skipped and the player creates a room.
        if (lobbyRooms.Length != 0)
        {
            foreach (RoomInfo lobbyRoom in lobbyRooms)
            {

                //満室はスルーする
                if(lobbyRoom.PlayerCount == lobbyRoom.MaxPlayers)
                {
                    continue;
                }

                ExitGames.Client.Photon.Hashtable lobbyRoomCustomPropeties = lobbyRoom.CustomProperties;

                // 自分のルームの場合
                if ((string)propeties["UserId"] == (string)lobbyRoomCustomPropeties["UserId"])
                {
                    // A room carrying this player's UserId is skipped but remembered, so the
                    // method retries rather than creating a second room.
                    isMyRoom = true;
                    continue;
                }

                if (lobbyRoom.IsOpen)
                {                                
                    //ArenaルームIDのPrefix(Arena_Room_xxxxxx)
                    if ("Arena" == lobbyRoom.Name.Substring(0,5))
                    {
                        // 同じポイント帯のユーザーをマッチさせるロジックON
                        int debugArenaMatchingLogicFlag = PlayerPrefs.GetInt("DebugArenaMatchingLogicFlag");
                        // A stored DebugArenaMatchingLogicFlag of 0, which is also what an unset
                        // key returns, enables the point check; any other value joins the first
                        // open arena room.
                        if (debugArenaMatchingLogicFlag == 0)
                        {
                            int lobbyRoomMinArenaPoint = int.Parse((string)lobbyRoomCustomPropeties["MinArenaPoint"]);
                            int lobbyRoomMaxArenaPoint = int.Parse((string)lobbyRoomCustomPropeties["MaxArenaPoint"]);
                            
                            // Joins when this player's point lies inside the room's window, bounds
                            // included; e.g. 1200 fits 950 to 1550, so JoinRoom is called and the
                            // search ends.
                            if (lobbyRoomMinArenaPoint <= gdm.arena.status.point && lobbyRoomMaxArenaPoint >= gdm.arena.status.point)
                            {
                                PhotonNetwork.JoinRoom(lobbyRoom.Name);
                                return;
                            }
                        }
                        else
                        {
                            // 同じポイント帯のユーザーをマッチさせるロジックOFF
                            PhotonNetwork.JoinRoom(lobbyRoom.Name);
                            return;
                        }
                    }                    
                }
            }
        }

        // 自分のIDのルームがない場合自分の部屋を立てる
        if (!isMyRoom)
        {
            Debug.Log("++ nothing room");
            // The name starts with 'Arena' so other clients' searches accept it, and the UserId
            // suffix ties the room to this player.
            PhotonNetwork.CreateRoom("Arena_Room_" + gdm.UserId, roomOptions, null);
            return;
        }
        else
        {
            //少し待ってから再検索する
            _wait = 30;
            // Retries the whole search after 30 frames.
            CheckArena();
            return;
        }
    }

    void MatchingSceneViewAlpha()
    {
        // Shows the waiting view at alpha 0, starts the countdown and adds a TweenAlpha that fades
        // the view in over 1 s; MatchingCancel destroys that component again.
        alphaSprite.alpha = 0f;
        MatchingSceneView.SetActive(true);
        MatchingWaitView.SetActive(true);
        MatchingCompleteView.SetActive(false);
       
        lblMatchingCancelTime.text = MatchingCancelTime + "秒";
        cancelCountdownCoroutine = StartCoroutine(IE_CancelCountdown());

        TweenAlpha tweenAlpha = alphaSprite.gameObject.AddComponent<TweenAlpha>();
        tweenAlpha.from = 0f;
        tweenAlpha.to = 1f;
        tweenAlpha.duration = 1f;
        tweenAlpha.PlayForward();

        MatchingSceneLabel.SetActive(true);
    }

    void ChangeMatchingCompleteView()
    {
        //match completeしたらcancel countdownをストップしてcompleteviewを出す。
        if (cancelCountdownCoroutine != null)
        {
            StopCoroutine(cancelCountdownCoroutine);
            cancelCountdownCoroutine = null;
        }

        MatchingWaitView.SetActive(false);
        MatchingCompleteView.SetActive(true);
    }

    IEnumerator IE_CancelCountdown()
    {       
        // After 0.5 s the label counts down once per second from 15 to 0, then one second later
        // matching is cancelled and a dialog reports that no opponent was found, about 16.5 s in
        // total unless a match or a cancel stops it.
        yield return new WaitForSeconds(0.5f);

        cancelTime = MatchingCancelTime;

        while (cancelTime > 0)
        {
            yield return new WaitForSeconds(1f);
            cancelTime -= 1;
            lblMatchingCancelTime.text = cancelTime + "秒";
        }
        yield return new WaitForSeconds(1f);
        MatchingCancel();

        SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle("対戦相手が見つかりませんでした。",()=>
            {
            });
	
    }
     
    /// <summary>
    /// キャンセル処理
    /// </summary>
    public void MatchingCancel()
    {
        // Ignored once it has already run; OnLeftRoom, when it fires after the LeaveRoom below,
        // arrives here as a second call.
        if (isMatchingCancel)
            return;
            
        findOtherUser = false;

        // Both coroutines are stopped so that neither the countdown nor a pending search can act
        // after cancelling.
        if (cancelCountdownCoroutine != null)
        {
            StopCoroutine(cancelCountdownCoroutine);
            cancelCountdownCoroutine = null;
        }

        if (checkArenaCoroutine != null)
        {
            StopCoroutine(checkArenaCoroutine);
            checkArenaCoroutine = null;
        }

        // FooterのButtonの押下を可能にして、ボタンのテクスチャグレードを戻す
        this.arenaSceneState.EnableButtons();

        //ルーム退室
        PhotonNetwork.LeaveRoom();
        // After this disconnect, a new MattingStart reconnects from scratch through JoinedLobby.
        PhotonNetwork.Disconnect();
        MatchingSceneView.SetActive(false);
        MatchingSceneLabel.SetActive(false);

        // Resets the view's alpha and removes the TweenAlpha added by MatchingSceneViewAlpha, so
        // the next start adds a fresh one.
        alphaSprite.alpha = 0f;
        TweenAlpha tweenAlpha = alphaSprite.gameObject.GetComponent<TweenAlpha>();
        GameObject.Destroy(tweenAlpha);
        isMatchingCancel = true;

    }

    //キャンセルボタン
    public void OnBtnMatchingCancel()
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_back");
        MatchingCancel();
    }

    //バックボタン
    public void OnBackArenaTop()
    {
        // Only disconnects; the matching view and coroutines are left as they are.
        PhotonNetwork.Disconnect();
    }


    // データセット
    void CreateArenaData()
    {
        // Builds arenaData from the arena formation: slots whose unique_unit_id finds no unit are
        // skipped, and every value is stored as a string ready for the '/' format.
        List<FormationData> formationList = gdm.unitFormation.GetArenaFormation();
        arenaData = new ArenaMatchingData();
        arenaData.nickName = gdm.user.data.nickname;
        arenaData.userId = gdm.UserId.ToString();

        arenaData.userLv = gdm.user.data.level.ToString();
        arenaData.unitDatas = new List<ArenaMatchingUnitData>();

        foreach (FormationData data in formationList)
        {
            UnitData unit = gdm.userUnit.GetUnitData(data.unique_unit_id);

            if(unit != null)
            {
                ArenaMatchingUnitData arenaMatchingUnitData = new ArenaMatchingUnitData();
                arenaMatchingUnitData.unitId = unit.unitId.ToString();
                arenaMatchingUnitData.uniqueUnitId = unit.uniqueId.ToString();
                arenaMatchingUnitData.unitLv = unit.lv.ToString();

                // equipArenaAcceUniqueId が 0なら装備していない扱い
                if (unit.equipArenaAcceUniqueId != 0)
                {
                    AccessoryData acce = gdm.userAccessory.GetAccessoryData(unit.equipArenaAcceUniqueId);
                    arenaMatchingUnitData.accessoryId = acce.accessoryId.ToString();
                    arenaMatchingUnitData.accessoryLv = acce.lv.ToString();
                }
                else
                {
                    // アクセサリなしはID、Levelともに０に設定。
                    // クライアント側での変換不要。
                    arenaMatchingUnitData.accessoryId = "0";     
                    arenaMatchingUnitData.accessoryLv = "0";     
                }
              
                // skillNum carries abilityFrameCnt, which is kept separately from the count of ids
                // listed in skillIds.
                arenaMatchingUnitData.skillNum = unit.abilityFrameCnt.ToString();

                // 魔者のデータセット
                string skillIds = string.Empty;
                // Ability ids and types are comma-joined in list order, e.g. [11, 12] becomes
                // '11,12'; an empty list leaves ''.
                for (int i = 0; i < unit.equipArenaAbilityIds.Count; i++)
                {
                    if (i > 0)
                        skillIds += ",";

                    int skillId = unit.equipArenaAbilityIds[i];
                    skillIds += skillId.ToString();
                }
                arenaMatchingUnitData.skillIds = skillIds;

                // スキルデータセット
                string skillTypes = string.Empty;
                for (int i = 0; i < unit.equipArenaAbilityTypes.Count; i++)
                {
                    if (i > 0)
                        skillTypes += ",";

                    int skillType = unit.equipArenaAbilityTypes[i];
                    skillTypes += skillType.ToString();
                }
                // skillTypes starts null, so += here yields the same text as a plain assignment.
                arenaMatchingUnitData.skillTypes += skillTypes;

                // ユニットセフィラデータセット
                string sphereNum = string.Empty;
                List<LearnSphere> learnSphereList = SingletonMonoBehaviour<GameDataManager>.Instance.sphereData.GetList(unit.uniqueId);
                int unitsphereCount = 0;

                // Only spheres with is_clear == 1 are listed, comma-separated; unitsphereCount
                // counts what was written so the first id gets no comma.
                foreach (LearnSphere sphere in learnSphereList)
                {
                    if (sphere.is_clear == 1)
                    {
                        if (unitsphereCount > 0)
                            sphereNum += ",";

                        sphereNum += sphere.sphere_id.ToString();
                        unitsphereCount++;
                    }
                }
                arenaMatchingUnitData.unitSpheres = sphereNum;

                // アクセサリーセフィラデータセット
                string acceSphereNum = string.Empty;

                // アクセサリがなければ処理しない
                if (unit.equipArenaAcceUniqueId != 0)
                {
                    // The accessory's sphere list is read only when one is equipped; otherwise
                    // acceSpheres stays ''.
                    AccessoryData acceData = gdm.userAccessory.GetAccessoryData(unit.equipArenaAcceUniqueId);

                    List<LearnAcceSphere> learnAcceSphereList =gdm.accessorySphereData.GetList(acceData.uniqueId);
                    unitsphereCount = 0;

                    foreach (LearnAcceSphere sphere in learnAcceSphereList)
                    {
                        if (sphere.is_clear == 1)
                        {
                            if (unitsphereCount > 0)
                                acceSphereNum += ",";

                            acceSphereNum += sphere.sphere_id.ToString();
                            unitsphereCount++;
                        }
                    }
                }
                arenaMatchingUnitData.acceSpheres = acceSphereNum;

                arenaData.unitDatas.Add(arenaMatchingUnitData);
            }         
        }      
    }

    /// <summary>
    /// Turns one unit's string fields back into a UnitData for the given owner: numeric fields go
    /// through int.Parse, the four comma lists become int lists, and MathUpStatusToFriend runs
    /// last, once every field is set.
    /// </summary>
    UnitData CreateUnitDataToUserData(ArenaMatchingUnitData _unitData,string userId,string userName)
    {
        int unitId = int.Parse(_unitData.unitId);
        int uniqueId = int.Parse(_unitData.uniqueUnitId);
        int unitlevel = int.Parse(_unitData.unitLv);
        int accessoryId = int.Parse(_unitData.accessoryId);
        int accessoryLevel = int.Parse(_unitData.accessoryLv);
        int abilityFrame = int.Parse(_unitData.skillNum);

        UnitData unitData = new UnitData();
        unitData.CreateUnitData(unitId, unitlevel);

        unitData.userId = uint.Parse(userId);
        unitData.uniqueId = uniqueId;
        unitData.userName = userName;

        unitData.equipAcceId = accessoryId;
        unitData.equipAcceLevel = accessoryLevel;

        unitData.abilityFrameCnt = abilityFrame;
        unitData.equipAbilityIds = new List<int>();
                  
        string skillIds = _unitData.skillIds;
        // The Length check keeps an empty list string from reaching int.Parse, which would throw
        // on the '' entry that Split returns.
        if (skillIds.Length > 0)
        {
            string[] skillIdParams = skillIds.Split(',');
            for (var i = 0; i < skillIdParams.Length; i++)
            {
                int skillId = int.Parse(skillIdParams[i]);
                unitData.equipAbilityIds.Add(skillId);
            }
        }

        unitData.equipAbilityTypes = new List<int>();
        string skillTypes = _unitData.skillTypes;
        if (skillTypes.Length > 0)
        {
            string[] skillTypeParams = skillTypes.Split(',');
            for (var i = 0; i < skillTypeParams.Length; i++)
            {
                int skillType = int.Parse(skillTypeParams[i]);
                unitData.equipAbilityTypes.Add(skillType);
            }
        }
                    
        // セフィラ(スキル)アップ情報
        unitData.masterdSkillIds = new List<int>();
        string spereNum = _unitData.unitSpheres;
        if (spereNum.Length > 0)
        {
            string[] spereParams = spereNum.Split(',');
            for (var i = 0; i < spereParams.Length; i++)
            {
                int sphere = int.Parse(spereParams[i]);
                unitData.masterdSkillIds.Add(sphere);
            }
        }
                    
        // アクセサリセフィラ(スキル)アップ情報
        unitData.masterdAcceSkillIds = new List<int>();
        string acceSpereNum = _unitData.acceSpheres;
        if (acceSpereNum.Length > 0)
        {
            string[] acceSpereParams = acceSpereNum.Split(',');
            for (var i = 0; i < acceSpereParams.Length; i++)
            {
                int acceSphere = int.Parse(acceSpereParams[i]);
                unitData.masterdAcceSkillIds.Add(acceSphere);
            }
        }

        unitData.MathUpStatusToFriend();
        return unitData;
    }

    /// <summary>
    /// Reverses the serialization in MatchingSuccess: '@' separates units, with empty entries
    /// dropped so '' gives no units, and '/' separates ten fields read by position.
    /// </summary>
    ArenaMatchingData CreateArenaDataToJoinUser(string nickName,string userId,string userLv,string unitDatas)
    {
        ArenaMatchingData result = new ArenaMatchingData();
        result.nickName = nickName;
        result.userId = userId;
        result.userLv = userLv;
        result.unitDatas = new List<ArenaMatchingUnitData>();

        string[] unitDataParams = unitDatas.Split(new[] { '@' }, System.StringSplitOptions.RemoveEmptyEntries);
        foreach(string param in unitDataParams)
        {
            ArenaMatchingUnitData arenaMatchingUnitData = new ArenaMatchingUnitData();

            // A unit string ending in '/' still splits into ten parts, the last one '', e.g.
            // '101/5/3001/0/0/2/11,12/1,2/7,8/' gives acceSpheres ''.
            string[] unitParams = param.Split('/');
            arenaMatchingUnitData.unitId = unitParams[0];
            arenaMatchingUnitData.unitLv = unitParams[1];
            arenaMatchingUnitData.uniqueUnitId = unitParams[2];
            arenaMatchingUnitData.accessoryId = unitParams[3];
            arenaMatchingUnitData.accessoryLv = unitParams[4];
            arenaMatchingUnitData.skillNum = unitParams[5];
            arenaMatchingUnitData.skillIds = unitParams[6];
            arenaMatchingUnitData.skillTypes = unitParams[7];
            arenaMatchingUnitData.unitSpheres = unitParams[8];
            arenaMatchingUnitData.acceSpheres = unitParams[9];

            result.unitDatas.Add(arenaMatchingUnitData);
        }

        return result;
    }

    /// <summary>
    /// Formation sent between clients; every field is a string so it can be joined directly into
    /// the RPC text.
    /// </summary>
    public class ArenaMatchingData
    {
        public string nickName;
        public string userId;
        public string userLv;
        public List<ArenaMatchingUnitData> unitDatas;
    }

    public class ArenaMatchingUnitData
    {
        public string unitId;
        public string unitLv;
        public string uniqueUnitId;
        public string accessoryId;
        public string accessoryLv;
        public string skillNum;
        public string skillIds;
        public string skillTypes;
        public string unitSpheres;
        public string acceSpheres;

        public bool isSelect;
    }
}
