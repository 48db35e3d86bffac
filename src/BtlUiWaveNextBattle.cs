/*
 * Plays the next-wave cut-in, then destroys its own GameObject; isRestart in PlayCutIn picks one
 * of two paths. The normal path slides in and shakes the win labels, spins and slides in the
 * gears, plays the wave tweens forward and shows the mask. It calls callback at 3.2 s, then shakes
 * the container and clears the mask. It reverses the wave tweens with openCallback at 4.9 s and
 * calls endCallback at 6.1 s. The restart path snaps the objects into place and runs only the
 * closing half, with openCallback at 1.7 s, endCallback at 2.9 s and no call to callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BtlUiWaveNextBattle : MonoBehaviour
{
    [SerializeField]
    public GameObject container;
    [SerializeField]
    public TweenPosition winLabelAnimL;
    [SerializeField]
    public TweenPosition winLabelAnimR;
    [SerializeField]
    public GameObject winGroup;
    [SerializeField]
    public TweenPosition gear01InAnim;
    [SerializeField]
    public TweenPosition gear02InAnim;
    [SerializeField]
    public TweenPosition wave01Anim;
    [SerializeField]
    public TweenPosition wave02Anim;
    [SerializeField]
    public List<TweenRotation> gear01RotAnim;
    [SerializeField]
    public List<TweenRotation> gear02RotAnim;
    [SerializeField]
    public GameObject imgBgMask;

    private System.Action callback;
    private System.Action openCallback;
    private System.Action endCallback;

    void Start()
    {
    }

    void Update()
    {
    }

    public void PlayCutIn(System.Action _callback, System.Action _openCallback, System.Action _endCallback, bool isRestart = false)
    {
        this.callback = _callback;
        this.openCallback = _openCallback;
        this.endCallback = _endCallback;

        if (isRestart)
        {
            StartCoroutine(this.StartCutInAnimeRestart());
        }
        else
        {
            StartCoroutine(StartCutInAnime());
        }
    }

    private IEnumerator StartCutInAnime()
    {
        // Starts with the mask hidden and every gear rotation disabled, so the gears stay still
        // until GearRotAnimStart(false) plays them.
        imgBgMask.SetActive(false);
        GearRotAnimStop();
        yield return new WaitForSeconds(0.5f);

        // The sound is tied to the end of the left label's slide rather than to a fixed delay.
        EventDelegate.Add(this.winLabelAnimL.onFinished, () =>
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("wave_normal02");
        });
        winLabelAnimL.PlayForward();
        winLabelAnimR.PlayForward();

        yield return new WaitForSeconds(0.5f);

        // Shakes only the win labels, by 0.04 over 0.3 s; Shake later moves the whole container by
        // 0.1 for 0.5 s.
        iTween.ShakePosition(winGroup, iTween.Hash("x", 0.04f, "y", 0.04f, "delay", 0, "time", 0.3f));

        yield return new WaitForSeconds(0.8f);
        
        // 歯車アニメされ
        GearRotAnimStart(false);
        gear01InAnim.PlayForward();
        gear02InAnim.PlayForward();

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("wave_normal01");
        yield return new WaitForSeconds(0.7f);

        // 幕が開いて
        wave01Anim.PlayForward();
        wave02Anim.PlayForward();

        yield return new WaitForSeconds(0.6f);

        imgBgMask.SetActive(true);
        yield return new WaitForSeconds(0.1f);

        // Reached 3.2 s after the start (0.5 + 0.5 + 0.8 + 0.7 + 0.6 + 0.1), while the mask covers
        // the screen.
        if (this.callback != null)
        {
            this.callback();
        }

        winGroup.SetActive(false);
        GearRotAnimStop();

        yield return new WaitForSeconds(0.2f);

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("wave_normal02");
        Shake();

        yield return new WaitForSeconds(1f);

        imgBgMask.SetActive(false);

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("wave_normal03");
        yield return new WaitForSeconds(0.5f);

        //　歯車アニメ
        GearRotAnimStart(true);
        wave01Anim.PlayReverse();
        wave02Anim.PlayReverse();

        if (this.openCallback != null)
        {
            this.openCallback();
        }

        yield return new WaitForSeconds(0.7f);

        // 歯車が戻る
        gear01InAnim.PlayReverse();
        gear02InAnim.PlayReverse();

        yield return new WaitForSeconds(0.5f);

        // Runs 0.5 s after the gears start sliding back, 6.1 s after the start.
        if(this.endCallback != null)
        {
            this.endCallback();
        }

        Destroy(gameObject);
    }

    // /retry時
    private IEnumerator StartCutInAnimeRestart()
    {
        // Writes the curtains' y and the gears' x directly and keeps the other axes. The restart
        // begins from that fixed layout without playing the label or closing steps.
        Vector3 wave01_pos = wave01Anim.gameObject.transform.localPosition;
        wave01_pos.y = 290f;
        wave01Anim.gameObject.transform.localPosition = wave01_pos;

        Vector3 wave02_pos = wave02Anim.gameObject.transform.localPosition;
        wave02_pos.y = -258f;
        wave02Anim.gameObject.transform.localPosition = wave02_pos;

        Vector3 gear01_pos = gear01InAnim.gameObject.transform.localPosition;
        gear01_pos.x = -322f;
        gear01InAnim.gameObject.transform.localPosition = gear01_pos;

        Vector3 gear02_pos = gear02InAnim.gameObject.transform.localPosition;
        gear02_pos.x = 322f;
        gear02InAnim.gameObject.transform.localPosition = gear02_pos;

        // Mask up and win labels hidden at once, the same state the normal path reaches at its
        // callback step.
        imgBgMask.SetActive(true);
        winGroup.SetActive(false);

        yield return new WaitForSeconds(0.2f);

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("wave_normal02");
        Shake();

        yield return new WaitForSeconds(1f);

        imgBgMask.SetActive(false);

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("wave_normal03");
        yield return new WaitForSeconds(0.5f);

        //　歯車アニメ
        GearRotAnimStart(true);
        // Begin tweens each curtain from its just-set position to the given local position over
        // 0.5 s, in place of rewinding wave01Anim and wave02Anim.
        TweenPosition.Begin(wave01Anim.gameObject, 0.5f, new Vector3(0.0f, 862.0f, 0.0f));
        TweenPosition.Begin(wave02Anim.gameObject, 0.5f, new Vector3(0.0f, -898.0f, 0.0f));

        if (this.openCallback != null)
        {
            this.openCallback();
        }

        yield return new WaitForSeconds(0.7f);
        
        // 歯車が戻る
        TweenPosition.Begin(gear01InAnim.gameObject, 0.5f, new Vector3(-612.0f, -574.0f, 0.0f));
        TweenPosition.Begin(gear02InAnim.gameObject, 0.5f, new Vector3(612.0f, 574.0f, 0.0f));

        yield return new WaitForSeconds(0.5f);

        if (this.endCallback != null)
        {
            this.endCallback();
        }

        Destroy(gameObject);
    }

    /// <summary>
    /// 歯車アニメ開始
    /// </summary>
    /// <param name="isReverse">逆再生のときtrue</param>
    private void GearRotAnimStart(bool isReverse = false)
    {
        foreach (var item in gear01RotAnim)
        {
            if (!isReverse)
            {
                item.PlayForward();
            }
            else
            {
                item.Toggle();
            }
        }

        foreach (var item in gear02RotAnim)
        {
            if (!isReverse)
            {
                item.PlayForward();
            }
            else
            {
                item.Toggle();
            }
        }
    }

    /// <summary>
    /// 歯車アニメ停止
    /// </summary>
    private void GearRotAnimStop()
    {
        foreach (var item in gear01RotAnim)
        {
            item.enabled = false;
        }
        foreach (var item in gear02RotAnim)
        {
            item.enabled = false;
        }
    }

    private void Shake()
    {
        iTween.ShakePosition(container, iTween.Hash("x", 0.1f, "y", 0.1f, "time", 0.5f));
    }
}
