/*
 * Scrolls the texture offset of the given materials at a steady rate. Each frame it writes vecUV,
 * then advances vecUV. vecUVStart is applied at start and again on quit.
 */
using UnityEngine;

public class TS_MaterialUVAnimation : MonoBehaviour {

    public Material[] matUVBases;
    public Vector2 vecUV;
    public Vector2 vecUVStart;
    public Vector2 vecUVAdd;

    public string strTextureOffsetName = "_MainTex";
    public float fSpeed = 1.0f;
    

	// Use this for initialization
	void Start () {
        foreach (Material tMat in matUVBases)
        {
            tMat.SetTextureOffset(strTextureOffsetName, vecUVStart);
        }
    }
	
	// Update is called once per frame
	void Update () {
        foreach (Material tMat in matUVBases)
        {
            tMat.SetTextureOffset(strTextureOffsetName, vecUV);
        }
        // Example: vecUVAdd (0.5, 0) with fSpeed 2 moves the offset 1 UV unit per second along x,
        // at any frame rate.
        vecUV += vecUVAdd * fSpeed * Time.deltaTime;
    }
    void OnApplicationQuit()
    {
        foreach (Material tMat in matUVBases)
        {
            tMat.SetTextureOffset(strTextureOffsetName, vecUVStart);
        }
    }
}
