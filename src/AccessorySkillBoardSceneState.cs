/*
 * Drives the skill board for the selected accessory. On load it fills the board's Sphere objects
 * from the accessory's learned-sphere records and the master open types, then refreshes the info
 * window. Single-finger drags pan three cameras together within ±500 units, and drags pause after
 * a pinch. Tapping a sphere opens the learn window. Its result window calls UpdateReleaseData,
 * which applies learning locally and adds entries to a request that SceneControl.callback later
 * posts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Request body serialized with JsonUtility: the user, the accessory and one entry per learned
/// sphere.
/// </summary>
[System.Serializable]
public class ReqSphereAcce
{
    public uint               user_id;
    public int                unique_accessory_id;

    public List<ReqSphere> sphere;
}

/// <summary>
/// Response to the learn post. Its sphere and learn_accessory_ability strings are passed as they
/// are to GameDataManager's update methods.
/// </summary>
[System.Serializable]
public class ResSphereAcce
{
    public int    status;
    public string sphere;
    public string item_box;
    public string learn_accessory_ability;
}

/// <summary>
/// アクセ版
/// </summary>
public class AccessorySkillBoardSceneState : MonoBehaviour
{
    /// <summary>
    /// Limits on the cameras' local x and y, applied in MoveCam.
    /// </summary>
    private const float MaxXPos = 500.0f;
    private const float MaxYPos = 500.0f;
    /// <summary>
    /// Multiplier from touch movement to camera movement.
    /// </summary>
    private const float Speed   =   1.2f;

    private GameDataManager   gdm;
    private Vector3           startPos;
    private AccessoryData     accessory;
    private ReqSphereAcce     reqSphereAcce;

    /// <summary>
    /// Maps honeycomb_id to open_type from master data. Keys must be unique, since Dictionary.Add
    /// throws on a duplicate.
    /// </summary>
    private Dictionary<int, int>  openTypeDic = new Dictionary<int, int>();

    [Header("----- 各種カメラ -----")]
    public Camera             camBoard;
    public Camera             camSphere;
    public Camera             camEffect;
    public Camera             camUi;

    [Header("----- スフィア -----")]
    public List<Sphere> spheres;

    [Header("----- 情報ウィンドウ -----")]
    public SphereUnitInfoWindow  unitWindow;

    [Header("----- 習得ウィンドウ -----")]
    public SphereLearnWindow     learnWindow;
    public SphereLearnResultWindow learnResultWindow;

    public Fade               fade;

    [Header("----- 解放エフェクト -----")]
    public GameObject releaseEff;
    public Transform  effectParent;

    public bool       isInvalidCamMove;
    public bool       isCamMove;

    /// <summary>
    /// Countdown after a pinch during which drags are ignored.
    /// </summary>
    float pinchEndTime = 0.0f;

    private bool isBtn = false;

    /// <summary>
    /// Needs gdm.SelectAcceGear set before the scene loads. Learned-sphere records are assigned to
    /// spheres by position, so there must be no more records than spheres.
    /// </summary>
    void Awake()
    {
        SingletonMonoBehaviour<HeaderFooterManager>.Instance.ChangeHeader(true, true);
        SingletonMonoBehaviour<HeaderFooterManager>.Instance.DisplayHf(true);

        gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
        accessory = gdm.SelectAcceGear;

        List<LearnAcceSphere> dbSphereDatas
            = gdm.accessorySphereData.GetList(accessory.uniqueId);

        var accSphereBoardList = SingletonMonoBehaviour<MasterDataManager>.Instance.GetAcceSphereBoardList(accessory.accessoryId, true);

        openTypeDic.Clear();
        foreach (var dic in accSphereBoardList)
        {
            openTypeDic.Add(dic.honeycomb_id, dic.open_type);
        }

        int index = 0;
        foreach (LearnAcceSphere sphereData in dbSphereDatas)
        {
            spheres[index].Set(sphereData, openTypeDic);
            spheres[index].callback = OnSphereCallback;
            ++index;
        }

        // Lines are set in a second pass, after every record has been assigned to its sphere.
        foreach (var sphere in spheres)
        {
            sphere.SetLineAcce();
        }

        // 情報ウィンドウの更新
        unitWindow.SetAcceSphereData(dbSphereDatas);
        unitWindow.SetAcce();
        unitWindow.SetAcceSkillInfo();
    }

    void Start()
    {
        StartCoroutine(IE_WaitToShowStartAnimAlpha());
    }

    IEnumerator IE_WaitToShowStartAnimAlpha()
    {
        fade.SetFadeAlpha(1.0f);

        yield return new WaitForSeconds(0.05f);

        fade.FadeIn(0.35f);
    }

    /// <summary>
    /// Ignores input while the learn dialog is open. A single touch that begins over one of the
    /// three windows does not start a drag. Two or more touches stop dragging and set pinchEndTime
    /// to 0.5. The countdown drains by 0.05 per frame, so drags stay blocked for about 10 frames
    /// after the pinch.
    /// </summary>
    void Update()
    {
        if (learnWindow.isDialog == true)
        {
            return;
        }

        if (Input.touchCount < 2)
        {
            if (0.0f < pinchEndTime)
            {
                pinchEndTime -= 0.05f;
                if (pinchEndTime <= 0.0f)
                {
                    pinchEndTime = 0.0f;
                }
                return;
            }

            TouchInfo touchInfo = TouchUtil.GetTouch();
            if (touchInfo == TouchInfo.Began)
            {
                Ray ray = camUi.ScreenPointToRay(TouchUtil.GetTouchPosition());
                // Every hit is checked, so a window behind another collider still blocks the drag.
                RaycastHit[] hits = Physics.RaycastAll(ray);

                foreach (var hit in hits)
                {
                    var gameOb  = hit.collider.gameObject;
                    var unit    = gameOb.GetComponent<SphereUnitInfoWindow>();
                    var learn   = gameOb.GetComponent<SphereLearnWindow>();
                    var command = gameOb.GetComponent<SphereLearnResultWindow>();
                    if (unit != null || learn != null || command != null)
                    {
                        return;
                    }
                }
                isCamMove   = true;
                startPos    = TouchUtil.GetTouchPosition();
            }

            // Called every frame without a pinch; MoveCam returns at once unless a drag is active.
            MoveCam();

            if (touchInfo == TouchInfo.Ended)
            {
                isCamMove   = false;
                startPos    = Vector3.zero;
            }
        }else if(pinchEndTime == 0.0f)
        {
            isCamMove       = false;
            pinchEndTime    = 0.5f;     // ピンチ終了後は一定保管時間移動停止
        }
    }

    /// <summary>
    /// Moves the cameras opposite to the finger by adding (start − current) × 1.2 to the board
    /// camera's position, then clamping. For example, a 10-unit move right shifts the cameras 12
    /// units left. A per-frame move of 30 or more on either axis also closes the learn window.
    /// </summary>
    private void MoveCam()
    {
        if (!isCamMove || isInvalidCamMove == true)
        {
            return;
        }

        var touchPos    = TouchUtil.GetTouchPosition();
        var diffPos     = startPos - touchPos;
        var nowPos      = camBoard.transform.localPosition;

        nowPos  += diffPos * Speed;

        // 一定値以上離されたらウィンドウを閉じる
        var checkLength = 30.0f;
        if(Mathf.Abs(diffPos.x) >= checkLength || Mathf.Abs(diffPos.y) >= checkLength)
        {
            if(learnWindow.GetIsBtn == false)
            {
                // ウィンドウを閉じる
                learnWindow.OnCloseButton();   
            }
        }

        // 移動値の制限
        if(nowPos.x >= MaxXPos)
        {
            nowPos.x = MaxXPos;
        }
        if(nowPos.x <= -MaxXPos)
        {
            nowPos.x = -MaxXPos;
        }

        if(nowPos.y >= MaxYPos)
        {
            nowPos.y = MaxYPos;
        }
        if(nowPos.y <= -MaxYPos)
        {
            nowPos.y = -MaxYPos;
        }

        camBoard.transform.localPosition    = nowPos;
        // All three cameras share one position, so board, spheres and effects stay aligned.
        camSphere.transform.localPosition   = nowPos;
        camEffect.transform.localPosition   = nowPos;

        // startPos becomes this frame's pointer, so each frame adds only the movement since the
        // previous frame.
        startPos = Input.mousePosition;
    }

    /// <summary>
    /// Opens the learn window for the tapped sphere and wires its chain. Confirming opens the
    /// result window, whose apply step is UpdateReleaseData; cancelling resets the pending
    /// selection in both windows.
    /// </summary>
    private void OnSphereCallback(Sphere _sphere)
    {
        learnWindow.Set(_sphere, true);

        learnWindow.callback = (_list, _useSg, _needGold) =>
        {
            // 学び結果ウィンドウの設定
            learnResultWindow.Set(_list, _useSg, _needGold, null, accessory, UpdateReleaseData);
            learnResultWindow.callbackCancel = () =>
            {
                unitWindow.ResetLearnSphere();
                learnWindow.ResetSphere();
            };
        };
        learnWindow.callbackClose = () =>
        {
            unitWindow.ResetLearnSphere();
        };

        unitWindow.ResetLearnSphere();
        unitWindow.SetLearnSphere(_sphere);
    }

    private void CreateReleaseEffect(Vector3 _pos)
    {
        GameObject effectGo = Instantiate(releaseEff, Vector3.zero, Quaternion.identity);
        effectGo.transform.SetParent(effectParent);

        effectGo.transform.localPosition  = _pos;
        effectGo.transform.localScale     = Vector3.one;
        effectGo.SetActive(true);
    }

    /// <summary>
    /// Applies learned spheres locally and adds each one to reqSphereAcce, where entries accumulate
    /// across calls. Spheres with status_type 1 add their ability to the mastered skills at once.
    /// The accessory's stats and the windows are then refreshed, and the post is registered on
    /// SceneControl.callback.
    /// </summary>
    private void UpdateReleaseData(List<Sphere> _list, int use_sg)
    {
        if(reqSphereAcce == null)
        {
            reqSphereAcce                   = new ReqSphereAcce();
        }

        if(reqSphereAcce.sphere == null)
        {
            reqSphereAcce.sphere            = new List<ReqSphere>();
        }

        foreach (var battleover in _list)
        {
            battleover.AppearLinkSphereAcce();

            if(battleover.sphereData.status_type == 1)
            {
                gdm.masteredAcceSkill.AddData(accessory.uniqueId,
                                              battleover.sphereData.ability_type,
                                              battleover.sphereData.ability_id);
            }

            var newSphere   = new ReqSphere();
            newSphere.honeycomb_id = battleover.dataAcce.honeycomb_id;
            // use_sg is 0 when the learn used none; otherwise it is 1 only for a sphere with a
            // positive gold cost. For example, use_sg 3 with gold 0 sends 0.
            newSphere.use_sg       = use_sg == 0 ? 0 : battleover.dataAcce.gold > 0 ? 1 : 0;

            reqSphereAcce.sphere.Add(newSphere);

            battleover.RotateGear();
        }

        // 学んだスキルを元にステータス上昇値を更新
        accessory.UpdateMasterdSkillInfos();
        accessory.MathUpStatus();

        unitWindow.ResetLearnSphere();
        unitWindow.UpdateAcceInfo();
        unitWindow.UpdateSkillInfoObj(_list);
        unitWindow.LearnSuccessEffect(_list);

        learnWindow.LearnSuccess(use_sg);

        SceneControl.callback = ConnectLearnAcceSphere;

        Debug.Log(JsonUtility.ToJson(reqSphereAcce));
    }

    /// <summary>
    /// Posts the queued spheres; the user and accessory ids are filled in when the body is built. A
    /// response with the AcceGearStint bit shows a dialog, and any other response stores the
    /// returned sphere and ability data. _callback runs after either response and on error, and the
    /// last delegate calls this method again.
    /// </summary>
    private void ConnectLearnAcceSphere(System.Action _callback)
    {
        SingletonMonoBehaviour<NetworkManager>.Instance.PostConnect<ResSphereAcce>("sphere_accessory/give/",
            () =>
            {
                reqSphereAcce.user_id = gdm.UserId;
                reqSphereAcce.unique_accessory_id = accessory.uniqueId;

        return JsonUtility.ToJson(reqSphereAcce);},
            (ResSphereAcce _res) =>
            {
                NetworkErrorCheck.StatusCode statusCode = (NetworkErrorCheck.StatusCode)_res.status;

                if ((statusCode & NetworkErrorCheck.StatusCode.AcceGearStint) != 0)
                {
                    Debug.Log("statusCode = 魔具ギア制限");

                    SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle("魔具ギア制限", () =>
                    {
                    });
                }
                else
                {
                    gdm.accessorySphereData.UpdateSphereData(_res.sphere);
                    gdm.masteredAcceSkill.AddData(_res.learn_accessory_ability);
                }
                _callback();
            },
            (ResStatus _error) =>
            {
                _callback();
            },
            () =>
            {
                ConnectLearnAcceSphere(_callback);
            });
    }

    /// <summary>
    /// Returns to the world scene when entered from it, otherwise to the previous scene. The input
    /// lock stays set, because the scene changes.
    /// </summary>
    public void BackButton()
    {
        if (isBtn)
        {
            return;
        }

        isBtn = true;

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_back");

        fade.FadeOut(0.35f, () =>
        {
            if (gdm.isFromWorld == true)
            {
                SceneControl.Load(SceneType.World);
            }
            else
            {
                SceneControl.Load(SceneControl.OldScene);
            }
        });
    }
}
