/*
 * Plays a sprite-sheet flipbook on several materials. The sheet is a grid of vecPatternCount.x
 * columns by vecPatternCount.y rows. Every iPatternFrameCount fixed steps it moves one cell right.
 * At the end of a row it moves down one row, and from the bottom row it wraps to the top.
 */
using UnityEngine;

public class TS_MaterialUVPatternAnimationBm08 : MonoBehaviour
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
        // Starts on the top row, because UV y runs upward: 3 rows gives 1 - 1/3, about 0.667.
        vecOffset.y = ( 1.0f - ( 1.0f / vecPatternCount.y ) );

        vecScale.x = 1.0f / vecPatternCount.x;
        vecScale.y = 1.0f / vecPatternCount.y;
    }

    void FixedUpdate()
    {
        iPatternFrameCount--;
        if (iPatternFrameCount <= 0)
        {
            iPatternFrameCount = iPatternFrameCountBack;
            // Example with 5 columns: x steps by 0.2, and on reaching 1.0 it returns to 0 and the
            // row moves down.
            vecOffset.x += 1.0f / vecPatternCount.x;
            if (vecOffset.x >= 1.0f )
            {
                vecOffset.x = 0;
                vecOffset.y -= 1.0f / vecPatternCount.y;
                // Going past the bottom row returns y to 1 - 1/rows, the top row.
                if( vecOffset.y < 0 )
                {
                    vecOffset.y = 1.0f;
                    vecOffset.y -= 1.0f / vecPatternCount.y;
                }
            }

            foreach (Material tMat in matPatternAnimations)
            {
                   tMat.SetTextureOffset(strShaderTextureName, vecOffset);
                   tMat.SetTextureScale(strShaderTextureName, vecScale);
            }
        }
    }

}
