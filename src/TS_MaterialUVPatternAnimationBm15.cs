/*
 * Plays a sprite-sheet flipbook on several materials over a grid of vecPatternCount.x columns by
 * vecPatternCount.y rows. Every iPatternFrameCount fixed steps it moves one cell right. It starts
 * from UV offset (0, 0) and moves up one row whenever a row ends.
 */
using UnityEngine;

public class TS_MaterialUVPatternAnimationBm15 : MonoBehaviour
{

    public Material[] matPatternAnimations;
    public Vector2 vecPatternCount;
    private Vector2 vecOffset;
    private Vector2 vecScale;

    public string strShaderTextureName = "_MainTex";
    public int iPatternFrameCount = 5;
    private int iPatternFrameCountBack = 5;
    // Use this for initialization
    void Start () {
        // The inspector value is saved so the countdown can be refilled after each frame change.
        iPatternFrameCountBack = iPatternFrameCount;

        vecOffset.x = 0;
        vecOffset.y = 0;

        vecScale.x = 1.0f / vecPatternCount.x;
        vecScale.y = 1.0f / vecPatternCount.y;
    }

    void FixedUpdate()
    {
        iPatternFrameCount--;
        if (iPatternFrameCount <= 0)
        {
            iPatternFrameCount = iPatternFrameCountBack;
            // Example with 4 columns and 2 rows: x goes 0, 0.25, 0.5, 0.75; at 1.0 it resets to 0
            // and y rises from 0 to 0.5.
            vecOffset.x += 1.0f / vecPatternCount.x;
            if (vecOffset.x >= 1.0f)
            {
                vecOffset.x = 0;
                vecOffset.y += 1.0f / vecPatternCount.y;
            }
            foreach (Material tMat in matPatternAnimations)
            {
                tMat.SetTextureOffset(strShaderTextureName, vecOffset);
                tMat.SetTextureScale(strShaderTextureName, vecScale);
            }
        }
    }

}
