/*
 * Runs the arena opening cut-in: it fills both team panels, then plays a timed series of tweens,
 * sounds and a short movie, and then destroys itself. PlayCutIn must be called once after
 * instantiation. Its coroutine calls callback at once, and openCallback about 11.6 s later plus
 * however long the movie takes to begin, when the start banner is fully shown. The object is
 * destroyed 1.2 s after that.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class BtlUiWaveArenaBattleStart : MonoBehaviour
{
    public TweenAlpha vsAlphaAnim;
    public TweenScale vsScaleAnim;
    public TweenPosition tearmAPosAnim;
    public TweenPosition tearmBPosAnim;

    public List<MemberInfo> tearmAMembers;
    public List<MemberInfo> tearmBMembers;

    public UILabel teamAName;
    public UILabel teamBName;

    public TweenPosition chainPosAnim01;
    public TweenPosition chainPosAnim02;

    public TweenPosition bgPosAnim;

    public TweenAlpha startAlphaAnim;
    public TweenScale startScaleAnim;

    public CriManaMovieMaterial manaMovie;

    private Action callback;
    private Action openCallback;

	// Use this for initialization
	void Start ()
    {
	   
	}
	
	// Update is called once per frame
	void Update () 
    {
	
	}

    /// <summary>
    /// Team A takes the player's nickname and battle units; team B takes the enemy units and the
    /// first enemy's user name, so arenaEnemyUnits must not be empty. Panels past the end of a list
    /// are set empty: three units on five panels leaves the last two empty.
    /// </summary>
    public void PlayCutIn(Action _callback, Action _openCallback)
    {
        callback = _callback;
        openCallback = _openCallback;

        int cnt = 0;
        var members = SingletonMonoBehaviour<GameDataManager>.Instance.battleUnits;
        teamAName.text = SingletonMonoBehaviour<GameDataManager>.Instance.user.data.nickname;

        foreach(MemberInfo member in tearmAMembers)
        {
            UnitData data = (cnt < members.Count) ? members[cnt] : null;
            if(data == null)
            {
                member.SetEmpty();
            }
            else
            {
                member.SetInfo(data);
            }
            cnt++;
        }

        cnt = 0;
        var enemyMembers = SingletonMonoBehaviour<GameDataManager>.Instance.arenaEnemyUnits;
        teamBName.text = enemyMembers[0].userName;

        foreach (MemberInfo member in tearmBMembers)
        {
            UnitData data = (cnt < enemyMembers.Count) ? enemyMembers[cnt] : null;
            if (data == null)
            {
                member.SetEmpty();
            }
            else
            {
                member.SetInfo(data);
            }
            cnt++;
        }

        StartCoroutine(StartCutInAnime());
    }

    /// <summary>
    /// The lines before the first yield run inside StartCoroutine, so callback fires before
    /// PlayCutIn returns.
    /// </summary>
    private IEnumerator StartCutInAnime()
    {
        if (callback != null)
        {
            callback();
        }

        yield return new WaitForSeconds(1);
        // The handler clears onFinished so the sound does not play again when the VS scale tween
        // is reversed later.
        EventDelegate.Set(vsScaleAnim.onFinished, () =>
            {
                SingletonMonoBehaviour<SoundManager>.Instance.PlayBtlSe("attack21_01");
                vsScaleAnim.onFinished = null;
            }
        );
        vsAlphaAnim.PlayForward();
        vsScaleAnim.PlayForward();

		yield return new WaitForSeconds(1);

        EventDelegate.Set(tearmAPosAnim.onFinished, () =>
            {
                SingletonMonoBehaviour<SoundManager>.Instance.PlayBtlSe("attack21_01");
            }
        );
        tearmAPosAnim.PlayForward();
        tearmBPosAnim.PlayForward();

        yield return new WaitForSeconds(1.5f);
        
        SingletonMonoBehaviour<SoundManager>.Instance.PlayBtlSe("elect02_02");
        manaMovie.Play();
        // Waits until the movie reports Playing or Error, then one more frame, before showing its
        // texture for one second. An Error status ends the wait rather than leaving it looping.
        while (manaMovie.player.status != CriMana.Player.Status.Playing && manaMovie.player.status != CriMana.Player.Status.Error)
        {
            yield return null;
        }
        yield return null;
        manaMovie.GetComponent<UITexture>().alpha = 1;
        
        yield return new WaitForSeconds(1.0f);
        
        manaMovie.GetComponent<UITexture>().alpha = 0;

		// The VS mark scales down, then fades out 0.2 s later.
		vsScaleAnim.PlayReverse();
        yield return new WaitForSeconds(0.2f);
        vsAlphaAnim.PlayReverse();

        yield return new WaitForSeconds(1);
        GameObject tearmAGroup = tearmAPosAnim.gameObject;
        GameObject tearmBGroup = tearmBPosAnim.gameObject;
        // The teams slide out to opposite sides, A to x 680 and B to x -680, over one second. Each
        // tween component returned by Begin is destroyed once it finishes.
        Vector3 posA = tearmAGroup.transform.localPosition;
        posA.x = 680;
        TweenPosition tpA = TweenPosition.Begin(tearmAGroup, 1.0f, posA);
        EventDelegate.Set(tpA.onFinished, () =>
        {
            Destroy(tpA);
        });
        Vector3 posB = tearmBGroup.transform.localPosition;
        posB.x = -680;
        TweenPosition tpB = TweenPosition.Begin(tearmBGroup, 1.0f, posB);
        EventDelegate.Set(tpB.onFinished, () =>
        {
            Destroy(tpB);
        });

        yield return new WaitForSeconds(1.5f);

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("chain01_01");
        chainPosAnim01.PlayForward();
        chainPosAnim02.PlayForward();

        yield return new WaitForSeconds(0.2f);

        SingletonMonoBehaviour<SoundManager>.Instance.PlayBtlSe("tremor01_02");
       
        yield return new WaitForSeconds(0.8f);

        bgPosAnim.PlayForward();

		yield return new WaitForSeconds(1.4f);

        startAlphaAnim.PlayForward();
        startScaleAnim.PlayForward();

        yield return new WaitForSeconds(2);
        if (openCallback != null)
        {
            openCallback();
        }

        startAlphaAnim.PlayReverse();

        yield return new WaitForSeconds(1.2f);

        // Ends the sequence by removing the whole cut-in, so PlayCutIn runs only once per
        // instance.
        Destroy(gameObject);
    }
}
