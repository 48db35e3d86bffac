/*
 * Joins a Photon room chosen by a stored room id. SettingMultiMaster sets a join marker in
 * PlayerPrefs, shows the connecting indicator and connects. When the lobby is joined,
 * OnJoinedLobby reads and clears GoToMultiRoomId and starts IE_SearchRoom. The search picks the
 * open, non-full, non-Arena room whose roomId matches, stores the quest and room in
 * GameDataManager, and joins. A join loads MultiMatching and destroys this object; a leave or
 * failure clears the marker and the indicator.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UrlSchemeMultiManager : Photon.MonoBehaviour
{
    static UrlSchemeMultiManager instance;

    /// <summary>
    /// Finds an existing instance or creates a GameObject carrying this component. AddComponent
    /// runs the new component's Awake at once, and its read of Instance finds it, so instance is
    /// set before this returns.
    /// </summary>
    public static UrlSchemeMultiManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = (UrlSchemeMultiManager)FindObjectOfType(typeof(UrlSchemeMultiManager));

                if (instance == null)
                {
                    Debug.Log(typeof(UrlSchemeMultiManager) + "is nothing to Create");
                    GameObject obj = new GameObject(typeof(UrlSchemeMultiManager).Name);
                    obj.AddComponent<UrlSchemeMultiManager>();
                }
            }
            return instance;
        }
    }

    void Awake()
    {
        // A second copy removes only its component, not its GameObject, so the first stays the
        // singleton.
        if (this != Instance)
        {
            Destroy(this);
            return;
        }
    }

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Destroy()
    {
        Destroy(this.gameObject);
    }

    public void SettingMultiMaster()
    {
        PlayerPrefs.SetString("GoJoinMultiRoomStart", "join");
        PlayerPrefs.Save();
        var cm = ConnectingManager.Instance;
        cm.Draw();

        var gm = GameDataManager.Instance;

        PhotonNetwork.offlineMode = false;
        // The argument is the Photon game version; clients see only rooms created under the same
        // version.
        PhotonNetwork.ConnectUsingSettings("v0.2");
    }

    IEnumerator IE_SearchRoom(string _roomId)
    {
        ConnectingManager.Instance.Draw();
        RoomInfo[] _roomInfo = PhotonNetwork.GetRoomList();

        var loopCount = 0;
        // Polls up to 10 times, 0.2 s apart, and stops once the list is non-empty; if it stays
        // empty, the loop below is skipped and the failure dialog shows.
        while (!(_roomInfo.Length > 0) && loopCount < 10)
        {
            _roomInfo = PhotonNetwork.GetRoomList();
            yield return new WaitForSeconds(0.2f);
            loopCount++;
        }

        foreach (var item in _roomInfo)
        {
            // Arena出なければ
            if (item.name.Substring(0, 5) == "Arena")
            {
                continue;
            }

            // 表示されていなければ
            if (item.open == false)
            {
                continue;
            }

            // 満室であれば
            if (item.playerCount == item.maxPlayers)
            {
                continue;
            }

            // A room without an isRoomActive property is kept; only the string "0" skips it.
            var room = item.customProperties;

            // 募集していなければ
            if (room["isRoomActive"] != null)
            {
                if (room["isRoomActive"].ToString() == "0")
                {
                    continue;
                }
            }

            // On a roomId match the coroutine ends here whether or not a join is attempted, so the
            // failure dialog shows only when no room matched.
            if (room["roomId"].ToString() == _roomId)
            {
                if (item.playerCount < item.maxPlayers && item.open == true)
                {
                    var gm = GameDataManager.Instance;
                    int eventId = int.Parse((room["eventId"]).ToString());
                    int worldId = int.Parse((room["worldId"]).ToString());
                    int dungeonId = int.Parse((room["dungeonId"]).ToString());
                    int questId = int.Parse((room["questId"]).ToString());
                    // Quest and room selection are set before JoinRoom, so they are in place when
                    // OnJoinedRoom loads MultiMatching.
                    gm.selectQuest = MasterDataManager.Instance.GetQuest(eventId,
                        worldId, dungeonId, questId);
                    gm.selectRoomId = int.Parse(room["roomId"].ToString());
                    gm.selectRoomType = int.Parse(room["isOpenRoom"].ToString());
                    var success = PhotonNetwork.JoinRoom(item.name);
                }

                yield break;
            }
        }

        ConnectingManager.Instance.Destroy();
        DialogManager.Instance.OpenSingle("マルチルームの入室に失敗しました。", () => { });
        yield return null;
    }

    void OnJoinedLobby()
    {
        //ロビー入室
        Debug.Log("<color=lime>OnJoinedLobby</color>");
        var _roomId = PlayerPrefs.GetString("GoToMultiRoomId");

        if (!string.IsNullOrEmpty(_roomId))
        {
            StartCoroutine(IE_SearchRoom(_roomId));
            // The stored id is cleared as soon as the search starts, so a later lobby join does
            // not search again.
            PlayerPrefs.SetString("GoToMultiRoomId", string.Empty);
            PlayerPrefs.Save();
        }
    }

    void OnJoinedRoom()
    {
        //入室したら
        Debug.Log("<color=lime>OnJoinedRoom</color>");
        Debug.Log("++ PhotonNetwork.isMasterClient : " + PhotonNetwork.isMasterClient);
        Debug.Log("++ room.playerCount : " + PhotonNetwork.room.playerCount);

        SceneControl.easyCallback = null;
        SceneControl.Load(SceneType.MultiMatching);
        GameDataManager.Instance.isMultiBattleGesut = true;
        Destroy();
    }

    void OnLeftRoom()
    {
        //退室したら
        Debug.Log("<color=red>ルーム退室</color>");
        PlayerPrefs.SetString("GoJoinMultiRoomStart", string.Empty);
        PlayerPrefs.Save();
        ConnectingManager.Instance.Destroy();
    }

    /// <summary>
    /// A failed join clears the marker and the connecting indicator, then destroys this manager's
    /// GameObject.
    /// </summary>
    void OnPhotonJoinRoomFailed(object[] codeAndMsg)
    {
        //マッチング失敗
        ConnectingManager.Instance.Destroy();
        PlayerPrefs.SetString("GoJoinMultiRoomStart", string.Empty);
        PlayerPrefs.Save();
        Destroy();
    }
}
