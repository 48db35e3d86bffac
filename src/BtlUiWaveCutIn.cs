/*
 * Spawns battle cut-ins from prefab references and hands each one its callbacks. Each Show method
 * clones its prefab at this object's position, parents it here, resets local scale to one,
 * activates it and calls the clone's PlayCutIn. The clones run their own playback. This class
 * keeps only the latest clear cut-in in wbc, for HideBattleClear, and the latest lose cut-in in
 * cutInClone, for DestroyCutIn. ShowWaveArenaBattleEnd also picks the result BGM from an integer
 * code.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BtlUiWaveCutIn : MonoBehaviour 
{
    public GameObject wave_BattleStart;         //  通常戦
    public GameObject wave_BossBattleStart;     //  ボス戦
    public GameObject wave_LastBattleStart;     //  ラスト戦闘
    public GameObject wave_BattleClear;         //  勝利
    public GameObject wave_BattleLose;          //  敗北
    public GameObject wave_NextBattle;          //  次の戦闘
    public GameObject wave_BossBattle;          //  ボス戦
    public GameObject wave_ArenaBattleStart;  //  ランキングバトル戦
    public GameObject wave_ArenaBattleEnd;  //  ランキングバトル戦

    /// <summary>
    /// Latest lose cut-in; each ShowWaveBattleLose call replaces the reference.
    /// </summary>
    private GameObject cutInClone;

    /// <summary>
    /// Latest clear cut-in, used by HideBattleClear; it stays null until ShowWaveBattleClear runs.
    /// </summary>
    public BtlUiWaveBattleClear wbc;

	// Use this for initialization
	void Start () 
    {
	
	}
	
	// Update is called once per frame
	void Update () 
    {
	
	}

    //  通常戦
    public void ShowWaveBattleStart(Action _callback, Action _openStart, Action _endCallback)
    {
        GameObject cutIn = (GameObject)Instantiate(wave_BattleStart, transform.position, Quaternion.identity);
        // Unity keeps the world transform when reparenting through transform.parent, so the local
        // scale is set back to one afterwards.
        cutIn.transform.parent = gameObject.transform;
        cutIn.transform.localScale = new Vector3(1f, 1f, 1f);
        cutIn.SetActive(true);

        BtlUiWaveBattleStart cs = cutIn.GetComponent<BtlUiWaveBattleStart>();
        // Normal and boss wave starts share the BtlUiWaveBattleStart script; only the prefab
        // differs.
        cs.PlayCutIn(_callback, _openStart, _endCallback);
    }
    
    //  ボス戦
    public void ShowWaveBossBattleStart(Action _callback, Action _openStart, Action _endCallback)
    {
        GameObject cutIn = (GameObject)Instantiate(wave_BossBattleStart, transform.position, Quaternion.identity);
        cutIn.transform.parent = gameObject.transform;
        cutIn.transform.localScale = new Vector3(1f, 1f, 1f);
        cutIn.SetActive(true);

        BtlUiWaveBattleStart cs = cutIn.GetComponent<BtlUiWaveBattleStart>();
        cs.PlayCutIn(_callback, _openStart, _endCallback);
    }

    //  最終戦
    public void ShowWaveLastBattleStart(Action _callback, Action _openStart, Action _endCallback, bool isRestart = false)
    {
        GameObject cutIn = (GameObject)Instantiate(wave_LastBattleStart, transform.position, Quaternion.identity);
        cutIn.transform.parent = gameObject.transform;
        cutIn.transform.localScale = new Vector3(1f, 1f, 1f);
        cutIn.SetActive(true);

        BtlUiWaveLastBattle cs = cutIn.GetComponent<BtlUiWaveLastBattle>();
        cs.PlayCutIn(_callback, _openStart, _endCallback,isRestart);
    }

    //  バトル勝利
    public void ShowWaveBattleClear(Action _callback)
    {
        GameObject cutIn = (GameObject)Instantiate(wave_BattleClear, transform.position, Quaternion.identity);
        cutIn.transform.parent = gameObject.transform;
        cutIn.transform.localScale = new Vector3(1f, 1f, 1f);
        cutIn.SetActive(true);

        BtlUiWaveBattleClear cs = cutIn.GetComponent<BtlUiWaveBattleClear>();
        // Kept so HideBattleClear can reach this instance later.
        wbc = cs;
        cs.PlayCutIn(_callback);
    }

    public void HideBattleClear()
    {
        // Does nothing when no clear cut-in has been shown yet.
        if(wbc != null)
        {
            wbc.Hide();
        }
    }

    //  バトル敗北
    public void ShowWaveBattleLose(Action _callback)
    {
        // Unlike the other cut-ins, this clone is kept in a field so DestroyCutIn can remove it.
        cutInClone = (GameObject)Instantiate(wave_BattleLose, transform.position, Quaternion.identity);
        cutInClone.transform.parent = gameObject.transform;
        cutInClone.transform.localScale = new Vector3(1f, 1f, 1f);
        cutInClone.SetActive(true);

        BtlUiWaveBattleLose cs = cutInClone.GetComponent<BtlUiWaveBattleLose>();
        cs.PlayCutIn(_callback);
    }

    //  次の戦闘
    public void ShowWaveNextBattle(Action _callback, Action _openCallback, Action _endCallback, bool isRestart = false)
    {
        GameObject cutIn = (GameObject)Instantiate(wave_NextBattle, transform.position, Quaternion.identity);
        cutIn.transform.parent = gameObject.transform;
        cutIn.transform.localScale = new Vector3(1f, 1f, 1f);
        cutIn.SetActive(true);

        BtlUiWaveNextBattle cs = cutIn.GetComponent<BtlUiWaveNextBattle>();
        cs.PlayCutIn(_callback, _openCallback, _endCallback,isRestart);
    }

    //  ボス戦闘
    public void ShowWaveBossBattle(Action _callback, Action _openCallback, Action _endCallback)
    {
        GameObject cutIn = (GameObject)Instantiate(wave_BossBattle, transform.position, Quaternion.identity);
        cutIn.transform.parent = gameObject.transform;
        cutIn.transform.localScale = new Vector3(1f, 1f, 1f);
        cutIn.SetActive(true);

        BtlUiWaveBossBattle cs = cutIn.GetComponent<BtlUiWaveBossBattle>();
        cs.PlayCutIn(_callback, _openCallback, _endCallback);
    }

    public void ShowWaveArenaBattleStart(Action _callback, Action _openCallback)
    {
        GameObject cutIn = (GameObject)Instantiate(wave_ArenaBattleStart, transform.position, Quaternion.identity);
        cutIn.transform.parent = gameObject.transform;
        cutIn.transform.localScale = new Vector3(1f, 1f, 1f);
        cutIn.SetActive(true);

        BtlUiWaveArenaBattleStart cs = cutIn.GetComponent<BtlUiWaveArenaBattleStart>();
        cs.PlayCutIn(_callback, _openCallback);
    }

    /// <summary>
    /// resultType 1 plays the win BGM and cut-in, and 2 the lose ones. Any other value shows the
    /// draw cut-in and leaves the current BGM playing.
    /// </summary>
    public void ShowWaveArenaBattleEnd(int resultType, Action _callback)
    {
        GameObject cutIn = (GameObject)Instantiate(wave_ArenaBattleEnd, transform.position, Quaternion.identity);
        cutIn.transform.parent = gameObject.transform;
        cutIn.transform.localScale = new Vector3(1f, 1f, 1f);
        cutIn.SetActive(true);

        BtlUiWaveArenaBattleEnd cs = cutIn.GetComponent<BtlUiWaveArenaBattleEnd>();
        if (resultType == 1)
        {
			SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM("battle", "arena_win");
			cs.PlayCutInWin(_callback);
        }
        else if (resultType == 2)
        {
			SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM("battle", "arena_lose");
			cs.PlayCutInLose(_callback);
        }
        else
        {
            cs.PlayCutInDraw(_callback);
        }
    }

    /// <summary>
    /// Destroys only the most recent lose cut-in.
    /// </summary>
    public void DestroyCutIn()
    {
        Destroy(cutInClone);
    }

    /// <summary>
    /// Delayed form: it waits the given number of seconds, then destroys the lose cut-in, and works
    /// only when started as a coroutine.
    /// </summary>
    private IEnumerator DestroyCutIn(float time)
    {
        yield return new WaitForSeconds(time);
        DestroyCutIn();
    }
    
}
