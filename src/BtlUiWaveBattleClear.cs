/*
 * Plays the wave-clear cut-in and handles its skip button. PlayCutIn starts a coroutine that waits
 * 0.5 s, then slides in the win image and fades the top background. After a further 1 s it fades
 * the win image, shows the skip button and invokes the callback, 1.5 s after the start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BtlUiWaveBattleClear : MonoBehaviour
{
    [SerializeField]
    public TweenPosition imgWinAnim;
    [SerializeField]
    public TweenAlpha imgWinAlphaAnim;
    [SerializeField]
    public TweenAlpha imgTopBgAnim;
    [SerializeField]
    public GameObject btnSkip;

    private System.Action callback;

    void Start()
    {
    }

    void Update()
    {
        
    }

    public void PlayCutIn(System.Action _callback)
    {
        this.callback = _callback;
        StartCoroutine(StartCutInAnime());
    }

    private IEnumerator StartCutInAnime()
    {
        yield return new WaitForSeconds(0.5f);

        imgWinAnim.PlayForward();
        imgTopBgAnim.PlayForward();

        yield return new WaitForSeconds(1f);

        imgWinAlphaAnim.PlayForward();

        btnSkip.SetActive(true);

        if (this.callback != null)
        {
            this.callback();
        }
    }

    /// <summary>
    /// Hide all immediately.
    /// </summary>
    public void Hide()
    {
        // The skip button is left as it is.
        imgWinAnim.gameObject.SetActive(false);
        imgWinAlphaAnim.gameObject.SetActive(false);
        imgTopBgAnim.gameObject.SetActive(false);
    }

    public void OnSkipBtn()
    {
        Debug.Log("OnSkipBtn");
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");

        // During the Drop phase, skipping only advances BattleProgressManager to ResultConnect. In
        // any other phase, the battle scene is told to end the skip.
        if (BattleProgressManager.Instance.Progress == BattleTypes.ProgressType.Drop)
        {
            BattleProgressManager.Instance.Progress = BattleTypes.ProgressType.ResultConnect;
        }
        else
        {
            BattleSceneManager.Instance.EndSkip();
        }
    }
}
