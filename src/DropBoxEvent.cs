/*
 * Fades out a treasure-box model after it opens. Start gathers every material on descendant
 * MeshRenderers, then schedules OnOpenEffect at 0.8 seconds and OnOpenEnd at 1.5 seconds.
 * OnOpenEnd sets isEnd, after which each Update lowers material alpha until one reaches zero, then
 * runs endCallback and destroys the object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 宝箱開封挙動
/// </summary>
public class DropBoxEvent : MonoBehaviour
{
    /// <summary>
    /// アニメーター
    /// </summary>
    public Animator anim;
    /// <summary>
    /// 挙動デリゲート
    /// </summary>
    public Action endStartCallback;
    /// <summary>
    /// 挙動終了コールバック
    /// </summary>
    public Action endCallback;

    /// <summary>
    /// 挙動終了時α値計算開始
    /// </summary>
    private bool isStartAlphaEnd = false;
    /// <summary>
    /// 挙動終了
    /// </summary>
    private bool isEnd = false;

    /// <summary>
    /// マテリアルリスト
    /// </summary>
    public Dictionary<int, Material> dicMaterials = new Dictionary<int, Material>();

    /// <summary>
    /// 影オブジェ
    /// </summary>
    public GameObject shadow;

    /// <summary>
    /// スタート
    /// </summary>
    void Start()
    {
        // Overwrites any Animator assigned in the inspector with the one on this object.
        anim = transform.GetComponent<Animator>();

        List<GameObject> childs = GetAllChild(this.gameObject);
        List<MeshRenderer> mrs = new List<MeshRenderer>();

        foreach (GameObject go in childs)
        {
            Debug.Log("child : " + go.name);
            MeshRenderer mr = go.GetComponent<MeshRenderer>();
            if(mr != null)
            {
                mrs.Add(mr);
            }
        }

        int i = 0;
        foreach (MeshRenderer mr in mrs)
        {
            // Renderer.materials returns per-renderer instances, so the fade does not alter shared
            // assets. Keys are a running count from 0, e.g. two renderers with two materials each
            // give keys 0 to 3.
            foreach(Material mat in mr.materials)
            {
                dicMaterials.Add(i, mat);
                i++;
            }
        }
        Debug.Log("dicMaterials : " + dicMaterials.Count);
        // Invoke calls by method name, so renaming these methods stops the timed steps.
        Invoke("OnOpenEffect", 0.8f);
        Invoke("OnOpenEnd", 1.5f);
    }

    /// <summary>
    /// アップデート
    /// </summary>
    void Update()
    {
        EndAlpha();
    }

    /// <summary>
    /// 蓋が開く挙動再生
    /// </summary>
    public void OnOpen()
    {
        if(anim != null)
        {
            anim.enabled = true;
        }
    }

    /// <summary>
    /// オープンエフェクト生成
    /// </summary>
    public void OnOpenEffect()
    {
        if (endStartCallback != null)
        {
            endStartCallback();
        }
    }

    /// <summary>
    /// 開封挙動終了
    /// </summary>
    public void OnOpenEnd()
    {
        isEnd = true;
        if(shadow != null)
        {
            Destroy(shadow);
        }
    }

    /// <summary>
    /// 透過値を下げる
    /// </summary>
    private void EndAlpha()
    {
        if (!isEnd) return;
        foreach (int key in dicMaterials.Keys)
        {
            if (dicMaterials[key].color.a > 0)
            {
                float a = dicMaterials[key].color.a;
                // Alpha drops 0.1 per Update, so alpha 1 reaches about zero after ten frames; RGB
                // is forced to white.
                a -= 0.1f;
                dicMaterials[key].color = new Color(1f, 1f, 1f, a);
            }
            else
            {
                // The first material found at or below zero ends the whole fade, even if others
                // still have alpha left; clearing isEnd and breaking keep this to one call.
                if (endCallback != null)
                {
                    endCallback();
                }
                Destroy(gameObject);
                isEnd = false;
                break;
            }
        }
    }

    /// <summary>
    /// 子オブジェを取得
    /// </summary>
    /// <param name="obj">現在の親</param>
    /// <returns></returns>
    private List<GameObject> GetAllChild(GameObject obj)
    {
        List<GameObject> gos = new List<GameObject>();
        GetChildren(obj, ref gos);
        return gos;
    }
   
    /// <summary>
    /// 子オブジェを取得する
    /// </summary>
    /// <param name="obj">現在の親</param>
    /// <param name="allChildren">子リスト</param>
    private void GetChildren(GameObject obj, ref List<GameObject> allChildren)
    {
        // GetComponentInChildren returns obj's own Transform, so this walks obj's direct children
        // and recurses depth first, leaving obj itself out.
        Transform ts = obj.GetComponentInChildren<Transform>();
        if (ts.childCount == 0)
            return;
        foreach (Transform tran in ts)
        {
            allChildren.Add(tran.gameObject);
            this.GetChildren(tran.gameObject, ref allChildren);
        }        
    }
}
