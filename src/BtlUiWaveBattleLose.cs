/*
 * Plays the wave-lost cut-in. After 0.5 s the lose image slides in while the top background and
 * skip button fade; after a further 1 s the lose image fades. The animation never calls the stored
 * callback; only the skip button does.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BtlUiWaveBattleLose : MonoBehaviour
{
    [SerializeField]
    public TweenPosition imgLoseAnim;
    [SerializeField]
    public TweenAlpha imgLoseAlphaAnim;
    [SerializeField]
    public TweenAlpha imgTopBgAnim;
    [SerializeField]
    public TweenAlpha btnSkipAnim;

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

        imgLoseAnim.PlayForward();
        imgTopBgAnim.PlayForward();
        btnSkipAnim.PlayForward();

        yield return new WaitForSeconds(1f);

        imgLoseAlphaAnim.PlayForward();
    }

    public void OnBtnSkip()
    {
        // With no callback stored, pressing skip does nothing, not even the sound.
        if (this.callback != null)
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
            this.callback();
        }
    }
}
