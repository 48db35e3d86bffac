/*
 * Drives a GO banner through an Animator with In, Out and Return triggers, keeping one stored
 * callback for each stage. Each Call method runs its callback at most once and then clears it; the
 * out and return ones also hide the object.
 */
using UnityEngine;
using System;

public class GoButton : MonoBehaviour
{
    [SerializeField]
    private GameObject rightObject;
    [SerializeField]
    private GameObject leftObject;
    [SerializeField]
    private GameObject centerObject;
    public GameObject backButton;

    public Animator goAnimation;

    private bool isFadeInGo;

    public Action fadeInCallback;
    public Action fadeOutCallback;
    public Action returnCallback;

    public void FadeInGO()
    {
        isFadeInGo = true;
        gameObject.SetActive(true);
        goAnimation.SetTrigger("In");
    }

    /// <summary>
    /// Fades out only after FadeInGO has run, so repeated calls send a single Out trigger.
    /// </summary>
    public void FadeOutGO()
    {
        if(isFadeInGo)
        {
            gameObject.SetActive(true);
            goAnimation.SetTrigger("Out");
            isFadeInGo = false;
        }
    }

    public void FadeOutBack()
    {
        goAnimation.SetTrigger("Return");
    }

    public void CallFadeInCallback()
    {
        if (fadeInCallback != null)
        {
            fadeInCallback();
            fadeInCallback = null;
        }
    }

    public void CallFadeOutCallback()
    {
        if (fadeOutCallback != null)
        {
            fadeOutCallback();
            fadeOutCallback = null;
        }
        gameObject.SetActive(false);
    }

    public void CallReturnCallback()
    {
        if (returnCallback != null)
        {
            returnCallback();
            returnCallback = null;
        }
        // Clearing the flag makes a later FadeOutGO do nothing until the banner is faded in again.
        isFadeInGo = false;
        gameObject.SetActive(false);
    }
}
