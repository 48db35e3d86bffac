/*
 * Builds and shows a confirmation dialog that summarises what learning a set of spheres will grant
 * before the player commits. Set clears the old rows, turns the spheres into merged result entries
 * through CreateLearnResultData, spawns one row per entry in the grid and picks the cost text for
 * the payment mode. Show and End open and close the dialog with a vertical scale tween. OnLearn
 * and OnCancel share the isBtn flag so that only one press is handled per opening. The confirm
 * press returns the stored sphere list and payment mode to the caller's callback.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// スフィア習得結果ウィンドウ制御
/// </summary>
public class SphereLearnResultWindow : MonoBehaviour
{
	//
	// インスペクタ設定項目
	//
	public GameObject dialogObj;
	public UIGrid grid;
	public GameObject resultItem;
	public UILabel lblLearnDesc;
	public UILabel lblDescription;
	public UISprite imgFrame;
	/// <summary>
	/// Invoked by OnCancel before the dialog starts closing; it may be left null.
	/// </summary>
	public System.Action callbackCancel;//	キャンセルボタンを押した時のコールバック

	//
	// プログラム設定変数
	//
	//コールバック関数
	private Action<List<Sphere>, int> callback;
	//選択したスフィアたち
	private List<Sphere> sphereList = null;
	//習得結果データ
	private List<LearnResultData> resultDatas = new List<LearnResultData>();
	//どちらを使用しているか
	private int useSg = 0;

	/// <summary>
	/// Invoked once the opening tween in Show has finished.
	/// </summary>
	public System.Action inCallback;
	//連打対策フラグ
	private bool isBtn;

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	/// <summary>
	/// Rebuilds resultDatas from scratch, so each call discards the entries from any earlier call.
	/// Status gains are percentages of the passed base stats unless up_type is 1.
	/// </summary>
	private void CreateLearnResultData(List<Sphere> _list, int hp, int sp, int power, int defence, int intelligence, int speed)
	{
		// A fresh list is used rather than Clear, so a list handed out earlier is not changed.
		resultDatas = new List<LearnResultData>();
		foreach(Sphere sp1 in _list) {
			// Spheres whose status_type is not 1 are only counted, in a single type 6 entry below.
			if(sp1.sphereData.status_type == 1) {
				// Skill and passive entries keep the master id, and Set uses id > 0 to show them
				// as abilities rather than stat gains.
				if(sp1.sphereData.ability_type == 1) {
					//スキルのスフィア
					MasterSkill.Param m = SingletonMonoBehaviour<MasterDataManager>.Instance.GetSkill(sp1.sphereData.ability_id);
					if(m != null) {
						LearnResultData d = new LearnResultData();
						d.id = m.skill_id;
						d.type = sp1.sphereData.ability_type;
						resultDatas.Add(d);
					}
				} else if(sp1.sphereData.ability_type == 2) {
					//パッシブのスフィア
					MasterPassiveAbility.Param m = SingletonMonoBehaviour<MasterDataManager>.Instance.GetPassiveAbility(sp1.sphereData.ability_id);
					if(m != null) {
						LearnResultData d = new LearnResultData();
						d.id = m.ability_id;
						d.type = sp1.sphereData.ability_type;
						resultDatas.Add(d);
					}
				} else if(sp1.sphereData.ability_type == 3) {
					//ステータスのスフィア
					MasterStatusAbility.Param m = SingletonMonoBehaviour<MasterDataManager>.Instance.GetStatusAbility(sp1.sphereData.ability_id);
					if(m != null) {
						//体力
						if(m.hp > 0) {
							// up_type 1 adds the value as it stands; any other up_type treats it
							// as a percentage of the base, floored. Example: base hp 1234 and m.hp
							// 5 give floor(1234 * 0.05) = floor(61.7) = 61.
							int addHp = (m.up_type == 1) ? m.hp :
								Mathf.FloorToInt(hp * ((float)m.hp / 100f));
							// Stat entries use type 0–5 for hp, sp, power, defence, intelligence
							// and speed, with id 0. The id == 0 test stops a skill entry (also
							// type 1) or a passive entry (type 2) from being taken as the SP or
							// power total.
							LearnResultData hpd = resultDatas.Find(p => p.type == 0 && p.id == 0);
							if(hpd != null) {
								//既に体力が増えるスフィアを持って来ている場合はそっちに加算
								hpd.value += addHp;
							} else {
								LearnResultData nd = new LearnResultData();
								nd.type = 0;
								nd.value = addHp;
								resultDatas.Add(nd);
							}
						}
						//SP
						if(m.sp > 0) {
							int addSp = (m.up_type == 1) ? m.sp :
								Mathf.FloorToInt(sp * ((float)m.sp / 100f));
							LearnResultData hpd = resultDatas.Find(p => p.type == 1 && p.id == 0);
							if(hpd != null) {
								//既に同じステータスが増えるスフィアを持って来ている場合はそっちに加算
								hpd.value += addSp;
							} else {
								LearnResultData nd = new LearnResultData();
								nd.type = 1;
								nd.value = addSp;
								resultDatas.Add(nd);
							}
						}
						//力
						if(m.power > 0) {
							int addVal = (m.up_type == 1) ? m.power :
								Mathf.FloorToInt(power * ((float)m.power / 100f));
							LearnResultData hpd = resultDatas.Find(p => p.type == 2 && p.id == 0);
							if(hpd != null) {
								//既に同じステータスが増えるスフィアを持って来ている場合はそっちに加算
								hpd.value += addVal;
							} else {
								LearnResultData nd = new LearnResultData();
								nd.type = 2;
								nd.value = addVal;
								resultDatas.Add(nd);
							}
						}
						//守備力
						if(m.defence > 0) {
							int addVal = (m.up_type == 1) ? m.defence :
								Mathf.FloorToInt(defence * ((float)m.defence / 100f));
							LearnResultData hpd = resultDatas.Find(p => p.type == 3 && p.id == 0);
							if(hpd != null) {
								//既に同じステータスが増えるスフィアを持って来ている場合はそっちに加算
								hpd.value += addVal;
							} else {
								LearnResultData nd = new LearnResultData();
								nd.type = 3;
								nd.value = addVal;
								resultDatas.Add(nd);
							}
						}
						//知力
						if(m.intelligence > 0) {
							int addVal = (m.up_type == 1) ? m.intelligence :
								Mathf.FloorToInt(intelligence * ((float)m.intelligence / 100f));
							LearnResultData hpd = resultDatas.Find(p => p.type == 4 && p.id == 0);
							if(hpd != null) {
								//既に同じステータスが増えるスフィアを持って来ている場合はそっちに加算
								hpd.value += addVal;
							} else {
								LearnResultData nd = new LearnResultData();
								nd.type = 4;
								nd.value = addVal;
								resultDatas.Add(nd);
							}
						}
						//速さ
						if(m.speed > 0) {
							int addVal = (m.up_type == 1) ? m.speed :
								Mathf.FloorToInt(speed * ((float)m.speed / 100f));
							LearnResultData hpd = resultDatas.Find(p => p.type == 5 && p.id == 0);
							if(hpd != null) {
								//既に同じステータスが増えるスフィアを持って来ている場合はそっちに加算
								hpd.value += addVal;
							} else {
								LearnResultData nd = new LearnResultData();
								nd.type = 5;
								nd.value = addVal;
								resultDatas.Add(nd);
							}
						}
					}
				}
			} else {
				// Keeps one type 6 entry whose value is the count of such spheres. Three of them
				// give one entry with value 3.
				LearnResultData hpd = resultDatas.Find(p => p.type == 6 && p.id == 0);
				if(hpd != null) {
					hpd.value ++;
				} else {
					LearnResultData nd = new LearnResultData();
					nd.type = 6;
					nd.value = 1;
					resultDatas.Add(nd);
				}
			}
		}
	}

	/// <summary>
	/// セット
	/// </summary>
	public void Set(List<Sphere> _list, int use_sg, int need_gold, UnitData _unit, AccessoryData _acce, System.Action<List<Sphere>, int> _callback)
	{
		// Showing first resets isBtn, so the buttons are live for this opening.
		Show();

		//前のリストをリセット
		foreach(Transform n in grid.transform) {
			// Destroy only takes effect at the end of the frame, so the old rows are hidden first
			// to keep them from sharing this frame with the new ones.
			n.gameObject.SetActive(false);
			GameObject.Destroy(n.gameObject);
		}

		callback = _callback;
		sphereList = _list;
		useSg = use_sg;
		//習得結果データを作る
		//ユニットか装備でパラメータが違うので物ぐさな対応をします
		if(_unit != null) {
			// The stats used as the percentage base come from the unit or the accessory.
			CreateLearnResultData(_list, _unit.hp, _unit.sp, _unit.power, _unit.defence, _unit.intelligence, _unit.speed);
		}
		if(_acce != null) {
			// If both are given, this second call rebuilds resultDatas, so the accessory's stats
			// decide the result.
			CreateLearnResultData(_list, _acce.hp, _acce.sp, _acce.power, _acce.defence, _acce.intelligence, _acce.speed);
		}

		// Each merged entry gets one row, so several stat spheres that touch the same stat share a
		// single row with the summed value.
		foreach(LearnResultData dd in resultDatas) {
			GameObject go = GameObject.Instantiate(resultItem, Vector3.zero, Quaternion.identity) as GameObject;
			go.transform.SetParent(grid.transform);
			go.transform.localScale = Vector3.one;
			go.SetActive(true);

			//各リザルトアイテムにデータを入れる
			SphereLearnResultItem nn = go.GetComponent<SphereLearnResultItem>();
			// Entries with a positive id are skills or passives; stat totals and the type 6 count
			// keep id 0 and show their value instead.
			if(dd.id > 0) {
				nn.SetSkill(dd.type, dd.id);
			} else {
				nn.SetStatus(dd.type, dd.value);
			}
		}

		//テキスト等の設定
		grid.repositionNow = true;
		// The count is the number of merged entries, not the number of spheres.
		lblLearnDesc.text = resultDatas.Count + "個の能力を習得します";
		// Mode 1 pays with gold and shows need_gold on the yellow frame; any other value pays with
		// records.
		if(use_sg == 1) {
			imgFrame.spriteName = "common_prof_bg_yellow";
			lblDescription.text = "[FF2F2FFF]" + need_gold.ToString() + "スカイゴールド[-]を\n使用して習得しますか?";
		} else {
			imgFrame.spriteName = "common_prof_bg";
			lblDescription.text = "レコードを使用して習得しますか?";
		}
	}

	//ウィンドウをフェードインみたいな感じで出す
	private void Show()
	{
		gameObject.SetActive(true);
		// The dialog starts flattened to zero height and grows back to full scale over 0.1
		// seconds.
		dialogObj.transform.localScale = new Vector3(1f, 0f, 1f);
		TweenScale ts = TweenScale.Begin(dialogObj, 0.1f, Vector3.one);
		EventDelegate.Set(ts.onFinished, delegate() {
			grid.repositionNow = true;
			if(inCallback != null)
				inCallback();
			// The finished tween component is removed so a later Show begins with a new one.
			Destroy(ts);
		});
		isBtn = false;
	}

	private void End()
	{
		// Shrinks the height back to zero and deactivates the whole window when the tween ends.
		TweenScale ts = TweenScale.Begin(dialogObj, 0.1f, new Vector3(1f, 0f, 1f));
		EventDelegate.Set(ts.onFinished, delegate() {
			gameObject.SetActive(false);
		});
	}

	/// <summary>
	/// レコードで習得
	/// </summary>
	public void OnLearn()
	{
		// isBtn stays true until the next Show, so further presses while the dialog closes are
		// ignored.
		if(isBtn)
			return;
		isBtn = true;
		// Hands back the list and mode saved by Set; the caller performs the learning.
		if(callback != null)
			callback(sphereList, useSg);
		End();
	}
	/// <summary>
	/// 戻る
	/// </summary>
	public void OnCancel()
	{
		if(isBtn)
			return;
		isBtn = true;
		SoundManager.Instance.PlaySE("dialog_ng");
		if(callbackCancel != null)
			callbackCancel();
		End();
	}

	/// <summary>
	/// 習得結果データ格納用クラス
	/// </summary>
	public class LearnResultData
	{
		/// <summary>
		/// 0–5 are stat indexes and 6 is the count of other spheres, while skill and passive
		/// entries carry the sphere's ability_type.
		/// </summary>
		public int type;
		public int id = 0;
		public int value = 0;
	}
}
