/*
 * Cycles a label through a list of texts by fading out, swapping the text and fading back in.
 * Update drives the cycle every frame once Set has been called; Disabled stops it and restores
 * full opacity.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChangeAlphaLabel : MonoBehaviour 
{
    private const float Speed = 10.0f;
    private const float WaitTime = 0.5f;

    public UILabel label;

    private float speed;
    
    private int index;
    private List<string> lblList;

    private bool isAlpha;
    private bool isChange;
    private bool isIn;

    private float wait;

	// Use this for initialization
	void Start () 
    {
	
	}
	
	// Update is called once per frame
	void Update () 
    {
        ChangeAlpha();
    }

    public void Set(List<string> _list)
    {
        lblList = _list;
        speed = -Speed;
        index = 0;
        wait = 0;
        isAlpha = true;
        isIn = false;
        isChange = false;
    }

    /// <summary>
    /// One cycle holds for 0.5 s, fades out at 10 alpha per second (about 0.1 s from 1 to 0),
    /// advances the index and swaps the text, fades in, then holds again. The index advances before
    /// use, so after the label's starting text a list of three shows entries 1, 2, 0, 1 and so on.
    /// An empty list fails at the first swap.
    /// </summary>
    private void ChangeAlpha()
    {
        if (!isAlpha || lblList == null)
        {
            return;
        }
        if(isChange)
        {
            label.alpha += speed * Time.deltaTime;
        }
        else
        {
            wait += Time.deltaTime;
            if (wait >= WaitTime)
            {
                isChange = true;
            }
        }

        if (isIn)
        {
            if (label.alpha >= 1)
            {
                speed = -Speed;
                isIn = false;
                wait = 0;
                isChange = false;
            }
        }
        else if (label.alpha <= 0)
        {
            index ++;
            if(index >= lblList.Count)
            {
                index = 0;
            }
            label.text = lblList[index];
            speed = Speed;
            isIn = true;
        }
    }

    public void Disabled()
    {
        isAlpha = false;
        lblList = null;
        label.alpha = 1;
    }
}
