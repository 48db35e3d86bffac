/*
 * Header button with a title label that runs its callback once: the first press sets IsBtnActive,
 * and later presses are ignored until the property is set back to false.
 */
using System;
using UnityEngine;

public class TitleBackButton : MonoBehaviour
{
    public UILabel lblTitle;

    private System.Action callback;

    [SerializeField]
    private bool isBtnActive = false;

    public bool IsBtnActive
    {
        get { return isBtnActive; }
        set { isBtnActive = value; }
    }

    void Start()
    {
    }

    void Update()
    {
    }

    public void InitTitleBtn(string _title, System.Action _callback = null)
    {
        lblTitle.text = _title;
        // Passing no callback leaves presses doing nothing except latching IsBtnActive.
        callback = _callback;
    }

    public void OnButton()
    {
        if (IsBtnActive) return;

        IsBtnActive = true;
        if (this.callback != null) this.callback();
    }
}
