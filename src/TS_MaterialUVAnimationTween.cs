/*
 * Moves the texture offset of several materials with iTween value tweens. Start launches one tween
 * per uvs entry and sets vecUV to vecUVStart. iTween calls ValueChange1 to write vecUV.x and
 * ValueChange2 to write vecUV.y. Update applies vecUV to every material each frame, and quitting
 * restores vecUVStart.
 */
using UnityEngine;
using System.Collections;

public class TS_MaterialUVAnimationTween : MonoBehaviour {

    public Material[] matUVBases;
    public Vector2 vecUV;
    public Vector2 vecUVStart;

    public string strTextureOffsetName = "_MainTex";

    /// <summary>
    /// Entry 0 drives the x offset and entry 1 the y offset; only two handlers exist.
    /// </summary>
    [SerializeField]
    public SUVs[]
        uvs = new SUVs[2];

    [System.Serializable]
    public struct SUVs
    {
        [SerializeField]
        public iTween.EaseType easeType;
        public float fFrom;
        public float fTo;
        public float fTime;
        public float fDelay;
        public iTween.LoopType loopType;
    }

    // Use this for initialization
    void Start () {
        int n = 1;
        foreach (SUVs uv in uvs)
        {
            Hashtable hashTable = new Hashtable();
            hashTable.Add("from", uv.fFrom);
            hashTable.Add("to", uv.fTo);
            hashTable.Add("time", uv.fTime);
            hashTable.Add("delay", uv.fDelay);
            hashTable.Add("easeType", uv.easeType.ToString());
            hashTable.Add("loopType", uv.loopType.ToString());
            // n starts at 1, so uvs[0] calls ValueChange1; iTween sends each tweened float to the
            // named method.
            hashTable.Add("onupdate", "ValueChange" + n);
            iTween.ValueTo(this.gameObject, hashTable);
            n++;
        }

        foreach (Material tMat in matUVBases)
        {
            tMat.SetTextureOffset(strTextureOffsetName, vecUVStart);
        }

        // Until a tween's delay ends, its axis keeps the vecUVStart value.
        vecUV = vecUVStart;
    }

    /*
     *  Hashtableに直接animation変更入れるのが【無理】なのでラップ 
     */
    void ValueChange1(float value)
    {
        foreach (Material tMat in matUVBases)
        {
            vecUV.x = value;
        }
    }
    void ValueChange2(float value)
    {
        foreach (Material tMat in matUVBases)
        {
            vecUV.y = value;
        }
    }

    // Update is called once per frame
    void Update () {
        foreach (Material tMat in matUVBases)
        {
            tMat.SetTextureOffset(strTextureOffsetName, vecUV);
        }
    }
    /// <summary>
    /// Restores vecUVStart so the materials are not left at an animated offset.
    /// </summary>
    void OnApplicationQuit()
    {
        foreach (Material tMat in matUVBases)
        {
            tMat.SetTextureOffset(strTextureOffsetName, vecUVStart);
        }
    }
}
