/*
 * Runs the mission screen with two tabs, missions in progress and completed missions. Each tab has
 * a FreeScrollGrid that is built the first time its tab is shown. Tapping a cleared mission posts
 * mission/done to claim its reward, shows a completion dialog and rebuilds the in-progress list;
 * tapping any other mission opens an info dialog, and closing it marks the mission as viewed.
 * Awake caches the game data manager and its mission store, which every list build reads. Start
 * wires both grids to ClickMission, builds the starting tab and fades the screen in.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MissionSceneState : MonoBehaviour
{
    private enum Type
    {
        Challenge,
        Complete
    };

    /// <summary>
    /// Starts as Challenge, so Start builds the in-progress tab first.
    /// </summary>
    private Type thisType = Type.Challenge;

    [Header("----- 挑戦中関連 -----")]

    public GameObject challengeGroup;
    public FreeScrollGrid challengeGrid;

    /// <summary>
    /// Set once the in-progress grid is built, so switching back to the tab only shows the grid
    /// again.
    /// </summary>
    private bool isChallengeInit = false;

    public SwitchTabSetting challengeTab;
    public UISprite imgString;
    public GameObject lblStringOff;
    public GameObject lblStringOn;

    [Header("----- 達成済み関連 -----")]

    public GameObject completeGroup;
    public FreeScrollGrid completeGrid;

    /// <summary>
    /// Cleared after every claim response, so the completed list is rebuilt the next time its tab
    /// is opened.
    /// </summary>
    private bool isCompleteInit = false;

    public SwitchTabSetting completeTab;
    public UISprite imgComString;
    public GameObject lblComStringOff;
    public GameObject lblComStringOn;

    /// <summary>
    /// Index 0 is each tab label's selected sprite and index 1 its unselected sprite.
    /// </summary>
    private string[] stringNames = new string[] { "btn_txt_challenge_on", "btn_txt_challenge_off" };
    private string[] stringComNames = new string[] { "btn_txt_cleared_on", "btn_txt_cleared_off" };

    private List<MissionListData> missionList = new List<MissionListData>();
    private List<MissionListData> missionListComplete = new List<MissionListData>();

    private GameDataManager gdm;
    private UserMission mission;

    public GameObject dialogComplete;
    public GameObject dialogInfo;

    // スタート演出
    public Fade fade;
    public UIWidget widgetViewGroup;
    public TweenAlpha taWidgetView;
    public Transform listGroup;
    public TweenPosition tpListGroup;

    void Awake()
    {
        gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
        mission = gdm.mission;
    }

    void Start()
    {
        challengeGrid.SetupItemCallback(ClickMission);
        completeGrid.SetupItemCallback(ClickMission);

        // The two tabs are always set as opposites: the active tab gets its on sprite and on
        // label, the other its off ones.
        bool isChallenge = (thisType == Type.Challenge);
        challengeTab.Set(isChallenge);
        imgString.spriteName = stringNames[(isChallenge ? 0 : 1)];
        lblStringOff.SetActive(!isChallenge);
        lblStringOn.SetActive(isChallenge);

        completeTab.Set(!isChallenge);
        imgComString.spriteName = stringComNames[(isChallenge ? 1 : 0)];
        lblComStringOff.SetActive(isChallenge);
        lblComStringOn.SetActive(!isChallenge);

        // Only the starting tab is built here; the other waits until ChangeView first opens it.
        if (thisType == Type.Challenge)
        {
            InithCallengeGroup();
        }
        else
        {
            InitCompleteGroup();
        }

        // スタート演出
        StartCoroutine(IE_WaitToShowStartAnimAlpha());
    }

    void Update()
    {

    }

    private IEnumerator IE_WaitToShowStartAnimAlpha()
    {
        // Forces the screen fully covered first, then waits briefly and fades in over 0.35 s.
        fade.SetFadeAlpha(1.0f);
        yield return new WaitForSeconds(0.05f);
        fade.FadeIn(0.35f);
    }

    /* ミッション挑戦中一覧の初期化 */
    private void InithCallengeGroup()
    {
        challengeGroup.SetActive(true);
        completeGroup.SetActive(false);

        challengeGrid.InitData(null);

        StartCoroutine(IE_CreateAllMissionList());

        // Marked as built right away, before the coroutine has filled the grid.
        isChallengeInit = true;
    }

    /* ミッション達成一覧の初期化 */
    private void InitCompleteGroup()
    {
        challengeGroup.SetActive(false);
        completeGroup.SetActive(true);

        completeGrid.InitData(null);

        StartCoroutine(IE_CreateAllMissionListComplete());

        isCompleteInit = true;
    }

    /* ミッションリスト挑戦中一覧を作成 */
    private IEnumerator IE_CreateAllMissionList()
    {
        // ミッションクリア情報
        List<UserMission.Param> listClear = mission.GetMissionListWithClear();
        // ミッション挑戦中情報
        List<UserMission.Param> list = mission.GetMissionListWithCharenge();

        // Each group is sorted on its own, and the cleared group is added first, so claimable
        // missions stay above in-progress ones whatever their progress.
        SortList(ref listClear);
        SortList(ref list);

        // データの作成
        missionList.Clear();
        foreach (UserMission.Param param in listClear)
        {
            MissionListData data = new MissionListData();
            data.missionData = param;
            data.listType = MissionListData.MissionListType.Clear;
            missionList.Add(data);
        }
        foreach (UserMission.Param param in list)
        {
            MissionListData data = new MissionListData();
            data.missionData = param;
            data.listType = MissionListData.MissionListType.Challenge;

            missionList.Add(data);
        }

        // The row list and the grid are both cleared before filling, so a rebuild after a claim
        // replaces the old rows rather than appending to them.
        challengeGrid.ClearItem(false);

        foreach (var data in missionList)
        {
            challengeGrid.AddItem(data, false);
        }

        // All cells are refreshed once after every row is added, and the view scrolls back to its
        // start.
        challengeGrid.UpdateAllCellData();
        challengeGrid.m_ReuseScrollView.ResetPosition();

        // The entry tweens play after a short delay, on every rebuild, including those after each
        // claim.
        yield return new WaitForSeconds(0.05f);

        // スタート演出
        taWidgetView.PlayForward();
        tpListGroup.PlayForward();
    }

    /* ミッションリスト達成一覧を作成 */
    private IEnumerator IE_CreateAllMissionListComplete()
    {
        // Completed missions keep the order the store returns, with no SortList pass.
        List<UserMission.Param> listComplete = mission.GetMissionListWithComplete();

        missionListComplete.Clear();
        foreach (var param in listComplete)
        {
            MissionListData data = new MissionListData();
            data.missionData = param;
            data.listType = MissionListData.MissionListType.Completed;
            missionListComplete.Add(data);
        }

        completeGrid.ClearItem(false);

        foreach (var data in missionListComplete)
        {
            completeGrid.AddItem(data, false);
        }

        completeGrid.UpdateAllCellData();
        completeGrid.m_ReuseScrollView.ResetPosition();

        yield return null;
    }

    private void UpdateChallengeList()
    {
        StartCoroutine(IE_CreateAllMissionList());
    }

    /* ソート */
    private void SortList(ref List<UserMission.Param> list)
    {
        // Ascending mission_id, used only as the tie-breaker.
        System.Comparison<UserMission.Param> sortId = (a, b) =>
        {
            return (a.mission_id) - (b.mission_id);
        };

        // Higher complete_progress sorts first and equal progress falls back to id, e.g. (0.8, id
        // 5), (0.8, id 3) and (0.2, id 1) order as ids 3, 5, 1.
        System.Comparison<UserMission.Param> sortValue = (a, b) =>
        {
            int result = 0;
            float v = b.complete_progress - a.complete_progress;
            // The float difference is reduced to -1, 0 or 1, since casting it to int would turn
            // differences under 1 into 0.
            result = (v == 0) ? 0 : (v > 0) ? 1 : -1;
            return (result != 0) ? result : sortId(a, b);
        };

        // Sorts in place; the ref is not reassigned, so the caller's list itself is reordered.
        list.Sort((a, b) =>
        {
            return sortValue(a, b);
        });
    }

    /* ミッション選択 */
    public void ClickMission(FreeCellData _data)
    {
        MissionListData data = _data as MissionListData;
        if (data == null) return;
        // Only rows in the Clear category claim a reward; Challenge and Completed rows open the
        // info dialog.
        if (data.listType == MissionListData.MissionListType.Clear)
        {
            ReceiveMissionGift(data.missionData);
        }
        else
        {
            CreateDialogInfo(data, 0);
        }
    }

    /* ミッション報酬を受け取る */
    private void ReceiveMissionGift(UserMission.Param data)
    {
        // PostConnect takes a builder for the JSON body, a response handler, an error handler that
        // does nothing here, and a delegate that issues the same claim again.
        SingletonMonoBehaviour<NetworkManager>.Instance.PostConnect<ResMissionDone>("mission/done",
            () =>
             {
                 var req = new ReqMissionDone();
                 req.user_id = gdm.UserId;
                 // Sends only the tapped mission's id, as a one-element array.
                 req.missions = new uint[] { (uint)data.mission_id };
                 return JsonUtility.ToJson(req);
             },
                    (ResMissionDone _res) =>
                    {
                        NetworkErrorCheck.StatusCode statusCode = (NetworkErrorCheck.StatusCode)_res.status;
                        // status is tested as a bit flag; when the receive-limit bit is set, only
                        // a notice is shown and the mission store is left unchanged.
                        if ((statusCode & NetworkErrorCheck.StatusCode.MissionRewardGetStint) != 0)
                        {
                            Debug.Log("statusCode = 達成ミッション受け取り制限");
                            SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle("達成ミッション受け取り制限", () => { });
                        }
                        else
                        {
                            // Newly unlocked missions are added and rewarded ones recorded in the
                            // shared store before the dialog opens, so the rebuild below reads the
                            // updated store.
                            gdm.mission.AddNewMission(_res.new_missions);
                            gdm.mission.ReceivedRewardMission(_res.received_reward_missions);
                            CreateDialogComplete(data);
                        }
                        // Runs in both branches and rebuilds the in-progress list from the store.
                        UpdateChallengeList();
                        this.isCompleteInit = false; // 一度、ミッション達成一覧を作成していたら再度作成しなおす
                    },
            (ResStatus _error) =>
             {
                 return;
             },
            () =>
            {
                ReceiveMissionGift(data);
            }

        );
    }

    /* 達成ダイアログを作成 */
    private void CreateDialogComplete(UserMission.Param param)
    {
        // Instantiated at the origin with unit scale; its callback is empty, so OK only closes it.
        GameObject dialog = Instantiate(dialogComplete, Vector3.zero, Quaternion.identity);
        dialog.transform.localScale = Vector3.one;

        var dialogScript = dialog.GetComponent<MissionCompleteDialog>();
        dialogScript.Set(param);
        dialogScript.callback = () =>
        {
        };
        dialog.SetActive(true);
    }

    /* 情報ダイアログを作成 */
    private void CreateDialogInfo(MissionListData listData, int type)
    {
        GameObject dialog = Instantiate(dialogInfo, Vector3.zero, Quaternion.identity);
        dialog.transform.localScale = Vector3.one;

        var dialogScript = dialog.GetComponent<MissionInfoDialog>();
        dialogScript.Set(listData.missionData);
        // type is always 0 from ClickMission. The first close of a mission not yet viewed records
        // it as viewed and clears its new flag, both on the param and on the matching row, then
        // flags that row so its cell redraws.
        dialogScript.callback = (_param) =>
        {
            if (type == 0 && !UserMission.IsMissionViewData(_param.mission_id))
            {
                UserMission.AddMissionViewData(_param.mission_id);
                _param.UpdateNew(false);
                // Searches only the in-progress rows; a mission opened from the completed tab is
                // still recorded, but no row is flagged.
                foreach (var missionData in missionList)
                {
                    if (missionData.missionData.mission_id == _param.mission_id)
                    {
                        missionData.isUpdate = true;
                        missionData.missionData.isNew = false;
                        break;
                    }
                }
                // Cells already showing their row redraw only when isUpdate is set, so only the
                // flagged row changes.
                challengeGrid.UpdateAllCellData();
            }
        };
        dialog.SetActive(true);
    }

    /* 画面の切り替え */
    private void ChangeView(Type type)
    {
        // 押されたボタンが現在のタブと同じなら何もしない
        if (thisType == type)
        {
            // Pressing the current tab does nothing, leaving its list as it is.
            return;
        }

        bool isChallenge = (type == Type.Challenge);
        challengeTab.Set(isChallenge);
        imgString.spriteName = stringNames[(isChallenge ? 0 : 1)];
        lblStringOff.SetActive(!isChallenge);
        lblStringOn.SetActive(isChallenge);
        completeTab.Set(!isChallenge);
        imgComString.spriteName = stringComNames[(isChallenge ? 1 : 0)];
        lblComStringOff.SetActive(isChallenge);
        lblComStringOn.SetActive(!isChallenge);

        // グループの切り替え
        thisType = type;

        if (type == Type.Challenge)
        {
            challengeGroup.SetActive(true);
            completeGroup.SetActive(false);
            // A tab built earlier is only shown again with its old rows, unless a claim has
            // cleared isCompleteInit.
            if (!isChallengeInit)
            {
                InithCallengeGroup();
            }
        }
        else
        {
            challengeGroup.SetActive(false);
            completeGroup.SetActive(true);
            if (!isCompleteInit)
            {
                InitCompleteGroup();
            }
        }
    }


    /// <summary>
    /// ボタン操作
    /// </summary>
    public void BackButton()
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_back");
        // Leaves the mission screen for MyPage.
        SceneControl.Load(SceneType.MyPage, true);
    }

    public void OnChallengeButton()
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
        ChangeView(Type.Challenge);
    }

    public void OnCompleteButton()
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
        ChangeView(Type.Complete);
    }


}
