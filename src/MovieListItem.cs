/*
 * Shows one movie-guide row as locked or unlocked by comparing the guide's progress_id with the
 * player's current progress, and forwards clicks on unlocked rows to the owning scene's callback.
 */
using UnityEngine;
using System;

public class MovieListItem : MonoBehaviour
{
    // ----------------------------
    // public member
    // ----------------------------

    public UILabel lblName;
    public GameObject imgMask;
    /// <summary>
    /// May be null, as Set defaults it; a click then only plays the button sound.
    /// </summary>
    private Action<MasterMovieGuide.Param> callback;

    // ----------------------------
    // private member
    // ----------------------------
    private bool isOpen = false;
    private MasterMovieGuide.Param guideParam;

    // ----------------------------
    // accessor
    // ----------------------------


    // ----------------------------
    // unit methods
    // ----------------------------


    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Set(MasterMovieGuide.Param _param, Action<MasterMovieGuide.Param> _callback = null)
    {
        guideParam = _param;

        int progress = _param.progress_id;

        MasterEventProgress.Param nowProgress = SingletonMonoBehaviour<GameDataManager>.Instance.progress.master;

        // Unlocked when the required id is at most the current one: required 5 with current 5
        // opens, while current 4 shows the locked label and the mask.
        if (progress <= nowProgress.progress_id)
        {
            isOpen = true;
            lblName.text = _param.movie_name;
            imgMask.SetActive(false);
        }
        else
        {
            isOpen = false;
            lblName.text = "ストーリー進行で開放";
            imgMask.SetActive(true);
        }

        callback = _callback;
    }

    /// <summary>
    /// Locked rows ignore clicks entirely, with no sound and no callback.
    /// </summary>
    public void OnButton()
    {
        if (!isOpen)
            return;
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
        if (callback != null)
            callback(guideParam);
    }

    // ----------------------------
    // other method
    // ----------------------------
}
