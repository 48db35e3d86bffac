/*
 * Plays the arena result cut-in for a win, a loss or a draw. Each PlayCutIn method stores the
 * callback, shows its group and starts a coroutine. After 0.5 s, that coroutine fades in the skip
 * button and plays that result's tweens. The callback runs only when the skip button is pressed.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class BtlUiWaveArenaBattleEnd : MonoBehaviour
{
    public GameObject winGroup;
    public GameObject loseGroup;
    public GameObject drawGroup;

    public TweenAlpha btnSkipAnim;

    public TweenAlpha winAlphaAnim;
    public TweenScale winScaleAnim;

    public TweenPosition losePosAnim;

    public TweenPosition drawPosAnim;

    private Action callback;
    
	/// <summary>
	/// Start also launches the win sequence by itself, whichever PlayCutIn method the owner called.
	/// </summary>
	void Start ()
	{
        StartCoroutine(StartAnimToWin());
	}
	
	void Update () 
    {
	
	}

    public void PlayCutInWin(Action _callback)
    {
        callback = _callback;
        winGroup.SetActive(true);
        StartCoroutine(StartAnimToWin());
    }

    private IEnumerator StartAnimToWin()
    {
        yield return new WaitForSeconds(0.5f);

        btnSkipAnim.PlayForward();
        winAlphaAnim.PlayForward();
        winScaleAnim.PlayForward();

        yield return new WaitForSeconds(1);
    }

    public void PlayCutInLose(Action _callback)
    {
        callback = _callback;
        loseGroup.SetActive(true);
        StartCoroutine(StartAnimToLose());
    }

    private IEnumerator StartAnimToLose()
    {
        yield return new WaitForSeconds(0.5f);

        btnSkipAnim.PlayForward();
        losePosAnim.PlayForward();

        yield return new WaitForSeconds(1);
    }

    public void PlayCutInDraw(Action _callback)
    {
        callback = _callback;
        drawGroup.SetActive(true);
        StartCoroutine(StartAnimToDraw());
    }

    private IEnumerator StartAnimToDraw()
    {
        yield return new WaitForSeconds(0.5f);

        btnSkipAnim.PlayForward();
        drawPosAnim.PlayForward();

        yield return new WaitForSeconds(1);
    }

    /// <summary>
    /// Does nothing until a PlayCutIn method has stored a callback; the callback is not cleared, so
    /// each press calls it again.
    /// </summary>
    public void OnBtnSkip()
    {
        if (callback != null)
        {
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
			callback();
        }
    }
}
