/*
 * Shows one story character's portrait on an NGUI UITexture and plays staging effects on it. Set
 * loads the image, position and tint from a scenario row and an image record, and the effect
 * methods animate the texture with NGUI tweens, iTween or coroutines, then report back through
 * callbacks. charName and pattern remember what is shown, so Set can skip reloading the same
 * image; Hide and Move clear pattern so the next Set reloads. Shake, Sweat and Erase keep their
 * callback in a field that is read when the effect ends, so a second call before the first ends
 * replaces the earlier callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class StoryViewCharInfo : MonoBehaviour {
	/// <summary>
	/// Together with pattern, this identifies the image on screen; Set compares both against the
	/// incoming record.
	/// </summary>
	public string charName;
	public string pattern;

	public UITexture tex;
	
	public GameObject aseGroup;
	public Animation aseAnim;

	/// <summary>
	/// Kept in fields because the completion is reached later, through iTween's oncomplete message
	/// or a coroutine, not through a closure.
	/// </summary>
	private Action shakeCallback;
	private Action sweatCallback;
	private Action eraseCallback;

	/// <summary>
	/// Named positions mapped to local x; the outer entries at -700 and 700 lie beyond the others.
	/// Looking up a name not in this table throws KeyNotFoundException.
	/// </summary>
	Dictionary<string, int> initPosXs = new Dictionary<string, int>(){ 
		{ "左枠外", -700 }, { "左", -200 }, { "中", 0 }, { "右", 200 }, { "右枠外", 700 }
	};

	private void Start() {}
	private void Update() {}

	/// <summary>
	/// x comes from arg3, and for a "MovePos" row arg5 is applied afterwards and wins; e.g. arg3
	/// "右" with arg5 "中" leaves x at 0. An empty arg leaves x where it was.
	/// </summary>
	public void Set(StoryScenario.Param _record, StoryImage.Param _imgData, Action callback = null) {
		Debug.Log("StoryViewCharInfo Set");

		// Same image: only x is updated, and the tint, texture, alpha and scale left by earlier
		// effects are kept.
		if (charName == _imgData.charName && pattern == _imgData.pattern) {
			Vector3 pos = tex.transform.localPosition;
			if (_record.arg3 != string.Empty) {
				int posx = initPosXs[_record.arg3];
				pos.x = posx;
			}
			if (_record.command == "MovePos" && _record.arg5 != string.Empty) {
				int posx = initPosXs[_record.arg5];
				pos.x = posx;
			}
			tex.transform.localPosition = pos;
			
			if (callback != null) { callback(); }
			
			return;
		}

		charName = _imgData.charName;
		pattern = _imgData.pattern;

		gameObject.SetActive(true);
		// Hides any sweat left visible from an earlier Sweat.
		aseGroup.SetActive(false);

		//位置
		Vector3 pos2 = tex.transform.localPosition;
		// y comes from the image record, while x only comes from the position table.
		pos2.y = _imgData.y;
		if (_record.arg3 != "") {
			int posx = initPosXs[_record.arg3];
			pos2.x = posx;
		}
		if (_record.command == "MovePos" && _record.arg5 != "") {
			int posx = initPosXs[_record.arg5];
			pos2.x = posx;
		}
		tex.transform.localPosition = pos2;
		
		//色
		Color col = tex.color;
		// Record colour channels are 0–255 and UITexture uses 0–1, e.g. 128 becomes about 0.502.
		col.r = _imgData.r / 255f;
		col.g = _imgData.g / 255f;
		col.b = _imgData.b / 255f;
		tex.color = col;
		
		//画像反映
		Texture tex2 = null;
		if (_imgData.bundleName.Contains("Units/c")) {
			//画像差し込み場所
			tex2 = AssetBundleManager.Instance.GetAsset<Texture>(_imgData.bundleName, _imgData.fileName);
		} else {
			tex2 = AssetBundleManager.Instance.GetAsset<Texture>(_imgData.bundleName, _imgData.fileName);
		}
		
		tex.mainTexture = tex2;

		// Undoes what other effects leave behind: Erase empties fillAmount, Move sets alpha to 0,
		// Zoom scales to 1.2.
		tex.fillAmount = 1.0f;
		tex.alpha = 1.0f;
		tex.transform.localScale = Vector3.one;
		tex.depth = -1;

		if (callback != null) { callback(); }
	}

	/// <summary>
	/// Fades the whole object to alpha 0 over _duration. Restoring alpha to 1 afterwards lets the
	/// slot be reused, and clearing pattern makes the next Set reload even the same image.
	/// </summary>
	public void Hide (float _duration, Action _callback = null) {
		gameObject.SetActive(true);

		TweenAlpha ta = TweenAlpha.Begin(gameObject, _duration, 0, 0);

		EventDelegate.Set(ta.onFinished, delegate() {
			tex.mainTexture = null;
			tex.alpha = 1f;
			pattern = string.Empty;
			
			if(_callback != null) { _callback(); }
			gameObject.SetActive(false);
		});
	}

	/// <summary>
	/// originX is read before the tween starts so the return leg lands on the starting x, not on a
	/// midway point.
	/// </summary>
	public void Attack (float _duration, float _direction, Action _callback) {
		float direction = _direction;
		float originX = tex.transform.localPosition.x;

		TweenPosition tp1 = TweenPosition.Begin(tex.gameObject, _duration, new Vector3(originX + direction, tex.transform.localPosition.y, 0));
		
		EventDelegate.Set(tp1.onFinished, delegate() {
			TweenPosition tp2 = TweenPosition.Begin(tex.gameObject, _duration, new Vector3(originX, tex.transform.localPosition.y, 0));
			
			EventDelegate.Set(tp1.onFinished, delegate() {
				if(_callback != null) { _callback(); }
			});
		});
	}

	/// <summary>
	/// _ypos of 0 means keep the current y, so y 0 itself cannot be targeted. No callback is taken;
	/// completion hides the portrait.
	/// </summary>
	public void Move(float _duration, float _xpos, float _ypos = 0) {
		//キャラのポジがずれないために初期位置を持っておく
		float originX = tex.transform.localPosition.x;
		float originY = tex.transform.localPosition.y;

		float yp = _ypos == 0f ? tex.transform.localPosition.y : _ypos;
		
		TweenPosition tp = TweenPosition.Begin(tex.gameObject, _duration, new Vector3(_xpos, yp, 0));
		
		EventDelegate.Set(tp.onFinished, delegate() {
			tex.mainTexture = null;
			tex.alpha = 0f;
			pattern = string.Empty;

			//キャラのポジがずれないために初期位置に戻す
			tex.transform.localPosition = new Vector3(originX, originY, 0);
		});
	}

	/// <summary>
	/// Only x changes; y stays at its current value.
	/// </summary>
	public void MovePos(float _duration, string _xpos, Action _callback) {
		int xpos = initPosXs[_xpos];

		TweenPosition tp = TweenPosition.Begin(tex.gameObject, _duration, new Vector3(xpos, tex.transform.localPosition.y, 0));
		
		EventDelegate.Set(tp.onFinished, delegate() {
			if(_callback != null) { _callback(); }
		});
	}

	/// <summary>
	/// Uses fixed values, 0.1 s and 20 units up then back, and does not read _duration or
	/// _direction.
	/// </summary>
	public void Jump(float _duration, float _direction, Action _callback) {
		float duration = 0.1f;
		float direction = 20;
		float originY = tex.transform.localPosition.y;

		TweenPosition tp1 = TweenPosition.Begin(tex.gameObject, duration, new Vector3(tex.transform.localPosition.x, originY + direction, 0));
		
		EventDelegate.Set(tp1.onFinished, delegate() {
			TweenPosition tp2 = TweenPosition.Begin(tex.gameObject, duration, new Vector3(tex.transform.localPosition.x, originY, 0));
			
			EventDelegate.Set(tp1.onFinished, delegate() {
				if (_callback != null) { _callback(); }
			});
		});
	}
	//震える演出
	public void Shake(float _shakeType, Action _callback) {
		shakeCallback = _callback;

		// Type 0 punches along x, any other value along y, for 2 s.
		if (_shakeType == 0f) {
			iTween.PunchPosition(tex.gameObject, iTween.Hash("x", 0.01f,"delay", 0, "time", 2.0f, "oncomplete", "ShakeComplete", "oncompletetarget", gameObject));
		} else {
			iTween.PunchPosition(tex.gameObject, iTween.Hash("y", 0.01f,"delay", 0, "time", 2.0f, "oncomplete", "ShakeComplete", "oncompletetarget", gameObject));
		}
	}

	/// <summary>
	/// Called by name through iTween's "oncomplete" on this gameObject, so renaming it stops the
	/// callback.
	/// </summary>
	private void ShakeComplete() {
		if(shakeCallback != null) { shakeCallback(); }
	}

	//近づく
	public void Zoom(float zoomType) {
		// Scale 1.2 over 0.1 s; zoomType is not read. ZoomOff or the next Set returns the scale to
		// 1.
		TweenScale tp1 = TweenScale.Begin(tex.gameObject, 0.1f, new Vector3(1.2f, 1.2f, 1.2f));
		
		EventDelegate.Set(tp1.onFinished, delegate() {});
	}

	//離れる
	public void ZoomOff() {
		TweenScale tp1 = TweenScale.Begin(tex.gameObject, 0.1f, new Vector3(1.0f, 1.0f, 1.0f));
		
		EventDelegate.Set(tp1.onFinished, delegate() {});
	}

	//立ち絵が浮き沈む
	public void Breath(Action _callback) {
		// Ends below the start, not on it: from y 100 it rises to 104 in 0.5 s and then sinks to
		// 95 in 0.8 s.
		float duration = 0.5f;
		float direction = 4;
		
		float durationDown = 0.8f;
		float directionDown = 5;

		float originY = tex.transform.localPosition.y;

		TweenPosition tp1 = TweenPosition.Begin(tex.gameObject, duration, new Vector3(tex.transform.localPosition.x, originY + direction, 0));
		
		EventDelegate.Set(tp1.onFinished, delegate() {
			TweenPosition tp2 = TweenPosition.Begin(tex.gameObject, durationDown, new Vector3(tex.transform.localPosition.x, originY - directionDown, 0));
			
			EventDelegate.Set(tp1.onFinished, delegate() {
				if(_callback != null) { _callback(); }
			});
		});
	}
	
	//汗
	public void Sweat(string _charName, Action _callback) {
		sweatCallback = _callback;

		// For this name the group moves 45 down from its current y; for any other name y is set to
		// 0.
		if (_charName == "チビナス") {
			Vector3 pos = aseGroup.transform.localPosition;
			pos.y -= 45;
			aseGroup.transform.localPosition = pos;
		} else {
			Vector3 pos = aseGroup.transform.localPosition;
			pos.y = 0;
			aseGroup.transform.localPosition = pos;
		}
		
		aseGroup.SetActive(true);
		aseAnim.Play();
		
		StartCoroutine(IE_WaitSweatAnim());
	}

	private IEnumerator IE_WaitSweatAnim() {
		// Short wait, then polls isPlaying once per frame until the animation stops.
		yield return new WaitForSeconds(0.1f);

		while (aseAnim.isPlaying) { yield return null; }
		
		aseGroup.SetActive(false);
		
		if(sweatCallback != null) { sweatCallback(); }
	}

	//キャラ消去(ゲージ)
	public void Erase(Action _callback) {
		eraseCallback = _callback;

		StartCoroutine(IE_Erase());
	}

	/// <summary>
	/// The 3 s punch runs alongside the wipe.
	/// </summary>
	private IEnumerator IE_Erase() {
		iTween.PunchPosition(tex.gameObject, iTween.Hash ("x", 0.01f,"delay", 0, "time", 3f));
		float delta = 0.01f;

		// Takes 0.01 off fillAmount after each 0.01 s wait, so from 1 it takes about 100 steps,
		// and at least one frame per step. If fillAmount is already 0, the callback runs at once.
		while (tex.fillAmount > 0) {
			yield return new WaitForSeconds(0.01f);

			tex.fillAmount -= delta;
			if (tex.fillAmount <= 0) {
				tex.fillAmount = 0;
			}
		}

		if(eraseCallback != null) { eraseCallback(); }
	}

	//恥ずかしがる
	public void Shy(float _duration, float _direction, Action _callback) {
		// Same fixed 0.1 s, 20-unit hop as Jump; the arguments are not read.
		float duration = 0.1f;
		float direction = 20;
		float originY = tex.transform.localPosition.y;

		TweenPosition tp1 = TweenPosition.Begin(tex.gameObject, duration, new Vector3(tex.transform.localPosition.x, originY + direction, 0));
		
		EventDelegate.Set(tp1.onFinished, delegate() {
			TweenPosition tp2 = TweenPosition.Begin(tex.gameObject, duration, new Vector3(tex.transform.localPosition.x, originY, 0));
			
			EventDelegate.Set(tp1.onFinished, delegate() {
				if (_callback != null) { _callback(); }
			});
		});
	}

	public void Damage(float _duration, float _direction, Action _callback) {
		// A 20-unit jolt right in 0.01 s and back, with fixed values in place of the arguments.
		float duration = 0.01f;
		float direction = 20;
		float originX = tex.transform.localPosition.x;

		TweenPosition tp1 = TweenPosition.Begin(tex.gameObject, duration, new Vector3(originX + direction, tex.transform.localPosition.y, 0));
		
		EventDelegate.Set(tp1.onFinished, delegate() {
			TweenPosition tp2 = TweenPosition.Begin(tex.gameObject, duration, new Vector3(originX, tex.transform.localPosition.y, 0));
			
			EventDelegate.Set(tp1.onFinished, delegate() {
				if (_callback != null) { _callback(); }
			});
		});
	}
}
