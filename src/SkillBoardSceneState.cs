/*
 * Runs the skill board screen for the unit in gdm.SelectUnitGear. Awake starts IE_Setup, which
 * binds each learned-sphere entry to a scene Sphere, draws the link lines, fills the info window
 * and dims the boards the unit has not opened. Update pans three cameras by single-finger drag and
 * pauses input briefly after a pinch. Tapping a sphere runs OnSphereCallback, which chains the
 * learn window to the result window. A confirmed learn reaches UpdateReleaseData, which applies
 * the change locally, adds it to the shared reqSphereUnit and hands ConnectLearnUnitSphere to
 * SceneControl.callback to post later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// スキルボード画面本体
/// </summary>
public class SkillBoardSceneState : MonoBehaviour {

	/// <summary> スキルボード表示タイプ </summary>
	private enum openType {
		chibi,
		maju,
		majin
	}

	/// <summary>
	/// Pans are clamped so the camera's local x and y each stay within -500 to 500.
	/// </summary>
	private const float	MaxXPos 				= 500;				// カメラの座標限界
	private const float	MaxYPos 				= 500;				// カメラの座標限界
	/// <summary>
	/// Scales each frame's drag delta in MoveCam, and also spreads the majin board objects outward
	/// in HideMajinBoard.
	/// </summary>
	private const float	Speed					= 1.2f;				// カメラスピード

	[Header("----- 各種カメラ -----")]
	public Camera 						camBoard;
	public Camera 						camSphere;
	public Camera 						camEffect;
	public Camera 						camUi;

	[Header("----- スフィア -----")]
	public List<Sphere> 				spheres;

	[Header("----- 情報ウィンドウ -----")]
	public SphereUnitInfoWindow 		unitWindow;

	[Header("----- 習得ウィンドウ -----")]
	public SphereLearnWindow 			learnWindow;

	public SphereLearnResultWindow		learnResultWindow;

	public bool							isCamMove;

	private GameDataManager				gdm;
	private Vector3						startPos;
	private UnitData					unit;
	private ReqSphereUnit				reqSphereUnit;

	/// <summary>
	/// Maps honeycomb_id to open_type from the master board list, and is passed to every
	/// Sphere.Set. A duplicate honeycomb_id in that list makes Add throw.
	/// </summary>
	private Dictionary<int, int> 		openTypeDic 			= new Dictionary<int, int>();

	public UIWidget						majuBoardWidget;
	public UIWidget						majinBoardWidget;
	public GameObject[]					majinBoardObjs;
	public GameObject					majinGear;

	private float 						vMin 					= 1f;
	private float 						vMax 					= 5f;
	private float						viewDist				= 60f;
	private float						v						= 1f;
	private float						backDist;

	public Fade							fade;
	/// <summary>
	/// Pinch cooldown: set to 0.5 when a multi-touch starts and lowered by 0.05 per single-touch
	/// frame, so about ten frames of single-touch input are ignored.
	/// </summary>
	private float 						pinchEndTime;
	/// <summary>
	/// Set on the first BackButton press and not cleared in this class, so later presses do
	/// nothing.
	/// </summary>
	private bool						isBtn;

	void Awake () {
		SingletonMonoBehaviour<HeaderFooterManager>.Instance.ChangeHeader(true, true );
		SingletonMonoBehaviour<HeaderFooterManager>.Instance.DisplayHf(true);
		
		gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
		unit = gdm.SelectUnitGear;
		StartCoroutine( IE_Setup() );
	}

	void Start () {
		StartCoroutine( IE_WaitToShowStartAnimAlpha() );
	}

	private IEnumerator IE_WaitToShowStartAnimAlpha () {
		fade.SetFadeAlpha( 1.0f );
		yield return new WaitForSeconds(0.05f);
		fade.FadeIn(0.35f);
	}

	private IEnumerator IE_Setup () {
		// The null check only skips the log; the foreach below needs a non-null list.
		List<LearnSphere> sphere = SingletonMonoBehaviour<GameDataManager>.Instance.sphereData.GetList(unit.uniqueId);
		if( sphere != null ) Debug.Log("sphere 数 = " + sphere.Count);
		List<MasterUnitSphereBoard.Param> sphereBoard = SingletonMonoBehaviour<MasterDataManager>.Instance.GetUnitSphereBoardList(unit.groupId);

		openTypeDic.Clear();
		foreach( MasterUnitSphereBoard.Param item in sphereBoard ) {
			openTypeDic.Add(item.honeycomb_id, item.open_type);
		}
		
		// Scene spheres are filled in list order, so the i-th LearnSphere goes to spheres[i]. More
		// entries than scene spheres throw out of range, and fewer leave the extra spheres unset.
		int i = 0;
		foreach( LearnSphere item in sphere ) {
			spheres[i].Set(item, openTypeDic);
			spheres[i].callback = OnSphereCallback;
			i += 1;
		}

		// SetLine runs only after every Set, because a sphere's Set assigns myLine on its linked
		// children.
		foreach( var item in spheres ) {
			item.SetLine();
		}
			
		unitWindow.SetSphereData( sphere );
		unitWindow.SetUnit();
		unitWindow.SetSkillInfo();

		// The enum values are 0 chibi, 1 maju and 2 majin. Any other value matches no case, and
		// nothing is dimmed.
		SetMapping((openType)unit.openSphereType);
		yield return null;
	}
	
	void Update () {
		// No panning while the learn dialog is open.
		if( learnWindow.isDialog ) return;
		
		if( Input.touchCount < 2 ) {
			if( pinchEndTime > 0f ) {
				pinchEndTime -= 0.05f;
				if( pinchEndTime <= 0f ) pinchEndTime = 0f;
				return;
			}

			TouchInfo info = TouchUtil.GetTouch();

			// A touch that begins over any of the three windows is consumed here, so no drag
			// starts under a window.
			if( info == TouchInfo.Began ) {
				Ray ray = camUi.ScreenPointToRay( TouchUtil.GetTouchPosition() );
				RaycastHit[] hits = Physics.RaycastAll( ray );
				foreach( var hit in hits ) {
					GameObject target = hit.collider.gameObject;
					SphereUnitInfoWindow unitWindow = target.GetComponent<SphereUnitInfoWindow>();
					SphereLearnWindow learnWindow = target.GetComponent<SphereLearnWindow>();
					SphereLearnResultWindow learnResultWindow = target.GetComponent<SphereLearnResultWindow>();
					
					if( (unitWindow != null) || (learnWindow != null) || (learnResultWindow != null) ) {
						return;
					}
				}

				isCamMove = true;
				startPos = TouchUtil.GetTouchPosition();
			}
			
			// Called every frame; MoveCam returns at once unless a drag is active.
			MoveCam();
			
			if( info == TouchInfo.Ended ) {
				isCamMove = false;
				startPos = Vector3.zero;
			}
		}
		else {
			// Only the first frame of a multi-touch stops the drag and arms the cooldown; while
			// the cooldown is above zero it is not re-armed.
			if( pinchEndTime == 0f ) {
				isCamMove = false;
				pinchEndTime = 0.5f;
			}
		}
	}

	/// <summary>
	/// chibi dims both the maju and majin boards, maju dims only majin, and majin dims neither.
	/// </summary>
	private void SetMapping (openType type) {
		switch( type ) {
			case openType.chibi:
				HideMajuBoard();
				HideMajinBoard();
				break;
			case openType.maju:
				HideMajinBoard();
				break;
			case openType.majin:
				break;
		}
	}

	private void HideMajuBoard () {
		majuBoardWidget.alpha = 0.5f;
	}

	/// <summary>
	/// Each object's x and y are multiplied by Speed: (100, -40, z) becomes (120, -48, z).
	/// </summary>
	private void HideMajinBoard () {
		majinBoardWidget.alpha = 0.5f;
		majinGear.SetActive(false);
		foreach( GameObject item in majinBoardObjs ) {
			item.transform.localPosition = new Vector3(
				item.transform.localPosition.x * Speed,
				item.transform.localPosition.y * Speed,
				item.transform.localPosition.z);
		}
	}
	
	/// <summary>
	/// The offset is the previous point minus the current one. Example: start (200, 300) and now
	/// (180, 300) give f = (20, 0), so pos.x grows by 24.
	/// </summary>
	private void MoveCam() {
		if( isCamMove == false ) return;

		Vector3 p = TouchUtil.GetTouchPosition();
		Vector3 f = startPos - p;

		Vector3 pos = camBoard.transform.localPosition;
		pos += f * Speed;

		// A move of 30 or more on either axis in one frame closes the learn window, unless its
		// GetIsBtn is true.
		float range = 30;
		if( Mathf.Abs(f.x) >= range || Mathf.Abs(f.y) >= range ) {
			if( learnWindow.GetIsBtn == false ) learnWindow.OnCloseButton();
		}
		
		if(pos.x >= MaxXPos) {
			pos.x = MaxXPos;
		}
		if(pos.x <= -MaxXPos) {
			pos.x = -MaxXPos;
		}
		if(pos.y >= MaxYPos) {
			pos.y = MaxYPos;
		}
		if(pos.y <= -MaxYPos) {
			pos.y = -MaxYPos;
		}
		
		// The board, sphere and effect cameras share one position; camUi is not moved.
		camBoard.transform.localPosition = pos;
		camSphere.transform.localPosition = pos;
		camEffect.transform.localPosition = pos;
		
		// startPos is reset every frame, so f is a per-frame delta.
		startPos = Input.mousePosition;
	}

	//--------------------------------------------------
	// ボタン関連
	//--------------------------------------------------
	private IEnumerator CloseLearWindow () {
		yield return new WaitForSeconds(0.01f);
	}

	/// <summary>
	/// カメラのピンチを有効かどうかセット
	/// </summary>
	/// <param name="flag">If set to <c>true</c> flag.</param>
	public void SetCameraPinch (bool flag ) {
		// Cameras without a PinchCamera component are skipped.
		PinchCamera pinchBoard = camBoard.gameObject.GetComponent<PinchCamera>();
		PinchCamera pinchSphere = camSphere.gameObject.GetComponent<PinchCamera>();
		PinchCamera pinchEffect = camEffect.gameObject.GetComponent<PinchCamera>();
		PinchCamera pinchUi = camUi.gameObject.GetComponent<PinchCamera>();

		if( pinchBoard != null )		pinchBoard.enabled		= flag;
		if( pinchSphere != null )	pinchSphere.enabled = flag;
		if( pinchEffect != null )	pinchEffect.enabled	= flag;
		if( pinchUi != null )		pinchUi.enabled		= flag;
	}

	//--------------------------------------------------
	// スフィアボタン
	//--------------------------------------------------
	private void OnSphereCallback( Sphere _sphere ) {
		// The callbacks are replaced on every tap, so only the most recently tapped sphere's
		// handlers are live. Confirming opens the result window with UpdateReleaseData as its
		// success handler.
		learnWindow.Set( _sphere, false );
		learnWindow.callback = ( List<Sphere> _list, int _useSg, int _needGold )=> {
			learnResultWindow.Set( _list, _useSg, _needGold, unit, null, UpdateReleaseData );
			learnResultWindow.callbackCancel = () => {
				unitWindow.ResetLearnSphere();
				learnWindow.ResetSphere();
			};
		};
		learnWindow.callbackClose = () => { unitWindow.ResetLearnSphere(); };

		unitWindow.ResetLearnSphere();
		unitWindow.SetLearnSphere(_sphere);
	}

	private void UpdateReleaseData( List<Sphere> _list, int use_sg ) {
		// 通信用
		if( reqSphereUnit == null ) reqSphereUnit = new ReqSphereUnit();
		if( reqSphereUnit.sphere == null ) reqSphereUnit.sphere = new List<ReqSphere>();

		// データ更新
		foreach(var item in _list) {
			item.AppearLinkSphere();
			// status_type 1 records the learned skill locally and status_type 2 adds an ability
			// frame, before the server replies.
			if( item.sphereData.status_type == 1 )	gdm.masteredSkill.AddData( unit.uniqueId, item.sphereData.ability_type, item.sphereData.ability_id );
			if( item.sphereData.status_type == 2 )	unit.AddAbilityFrame();
			// 通信用
			ReqSphere sphere = new ReqSphere();
			sphere.honeycomb_id = item.data.honeycomb_id;
			// When use_sg is 0 every entry is 0; otherwise 1 only where data.gold > 0. Example:
			// use_sg 3 with gold 0 gives 0, and with gold 500 gives 1.
			sphere.use_sg = use_sg == 0 ? 0 :
				item.data.gold > 0 ? 1 : 0;
			reqSphereUnit.sphere.Add( sphere );
			item.RotateGear();
		}

		unit.MathUpStatus( true );
		
		unitWindow.ResetLearnSphere();
		unitWindow.UpdateUnitInfo();
		unitWindow.UpdateSkillInfoObj( _list );
		unitWindow.LearnSuccessEffect(_list);
		learnWindow.LearnSuccess( use_sg );

		// No post is made here; ConnectLearnUnitSphere runs only when SceneControl invokes this
		// callback.
		SceneControl.callback = ConnectLearnUnitSphere;

		Debug.Log(JsonUtility.ToJson( reqSphereUnit));
	}

	/// <summary>
	/// User and unit ids are filled in at send time. On success the server's sphere and skill data
	/// is applied unless the UnitGearStint bit is set, in which case only a dialog opens. _callback
	/// runs after success and after failure, and a retry re-enters with the same _callback.
	/// </summary>
	private void ConnectLearnUnitSphere( System.Action _callback ) {
		SingletonMonoBehaviour<NetworkManager>.Instance.PostConnect<ResSphereUnit> (
			"sphere_unit/give/",
			// リクエスト
			() => {
				reqSphereUnit.user_id = gdm.UserId;
				reqSphereUnit.unique_unit_id = unit.uniqueId;
				return JsonUtility.ToJson( reqSphereUnit );
			},// リクエストここまで
			// 成功
			(ResSphereUnit _res) => {
				NetworkErrorCheck.StatusCode statusCode = (NetworkErrorCheck.StatusCode)_res.status;

				// The status is a bit field, so UnitGearStint is tested with a mask.
				if(( statusCode & NetworkErrorCheck.StatusCode.UnitGearStint ) != 0 ) {
					Debug.Log("statusCode = 魔者ギア制限");
					SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle("魔者ギア制限", () => {});
				}
				else {
					gdm.sphereData.UpdateSphereData( _res.sphere );
					gdm.masteredSkill.AddData( _res.learn_unit_ability );

					SingletonMonoBehaviour<GameDataManager>.Instance.UpdateAdjust(AdjustTokenType.GearLearning);
				}
				
				// コールバック呼び出し
				_callback();
			},
			// 失敗
			( ResStatus _error ) => {
				_callback();
			},
			// リトライ
			()=> { ConnectLearnUnitSphere( _callback ); }
		);
	}

	public void BackButton() {
		if(isBtn) return;
		isBtn = true;

		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_back");
		fade.FadeOut(0.35f, () => {
			// Returns to World when entered from there, and otherwise to the previous scene.
			if( gdm.isFromWorld == true ) {
				SceneControl.Load(SceneType.World, true);
			}
			else {
				SceneControl.Load(SceneControl.OldScene, true);
			}
		});
	}
}
