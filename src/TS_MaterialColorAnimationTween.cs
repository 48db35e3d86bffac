/*
 * Animates one colour on several materials. Start launches one iTween value tween per colors
 * entry, and iTween passes each tweened float to ValueChange1 to ValueChange4 by name. Those
 * handlers write the r, g, b or a channel of nowColor, and Update copies nowColor into every
 * material each frame. On quit the materials are set back to colStart.
 */
using UnityEngine;
using System.Collections;

public class TS_MaterialColorAnimationTween : MonoBehaviour {

    public Material[] matColorBases;
    public string strTextureColorName = "_Color";

    public Color colStart = Color.white;
    public Color nowColor = Color.white;

    /// <summary>
    /// Entry order picks the channel: index 0 red, 1 green, 2 blue, 3 alpha; only four handlers
    /// exist.
    /// </summary>
    [SerializeField]
    public SColors[]
        colors = new SColors[4];

    [System.Serializable]
    public struct SColors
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
		foreach(SColors color in colors)
        {
            Hashtable hashTable = new Hashtable();
            hashTable.Add("from", color.fFrom);
            hashTable.Add("to", color.fTo);
            hashTable.Add("time", color.fTime);
            hashTable.Add("delay", color.fDelay);
            hashTable.Add("easeType", color.easeType.ToString());
            hashTable.Add("loopType", color.loopType.ToString());
            // n starts at 1, so entry 0 is routed to ValueChange1.
            hashTable.Add("onupdate", "ValueChange" + n);
            iTween.ValueTo(this.gameObject, hashTable);
            n++;
        }

        // nowColor starts from colStart, so channels whose tween is still in its delay keep
        // colStart's values.
        foreach (Material tMat in matColorBases)
        {
            tMat.SetColor(strTextureColorName, colStart);
            nowColor = colStart;
        }
        
    }

    /*
     *  Hashtableに直接animation変更入れるのが【無理】なのでラップ 
     */
    void ValueChange1(float value)
    {
        nowColor.r = value;
    }
    void ValueChange2(float value)
    {
        nowColor.g = value;
    }
    void ValueChange3(float value)
    {
        nowColor.b = value;
    }
    void ValueChange4(float value)
    {
        nowColor.a = value;
    }

    // Update is called once per frame
    void Update () {
        foreach (Material tMat in matColorBases)
        {
            tMat.SetColor(strTextureColorName, nowColor);
        }
    }
    /// <summary>
    /// Puts colStart back so the materials are not left at an animated colour.
    /// </summary>
    void OnApplicationQuit()
    {
        foreach (Material tMat in matColorBases)
        {
            tMat.SetColor(strTextureColorName, colStart);
        }
    }

}
