/*
 * Builds a scrollable list of movie entries from the master movie-guide data and plays the chosen
 * movie full screen through a CRI Mana movie material. Start registers the back handler with the
 * header/footer, fills the grid in one coroutine and fades the screen in with another. An unlocked
 * item starts IE_MovieStart, which picks the upright or rotated material, waits for playback to
 * begin, then hands off to IE_MovieEndWait to poll for the end. MovieStop is the shared exit for
 * natural end, playback error and a confirmed skip, and isMovieStart, movieMat and Dialog are the
 * state these paths share.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LibraryMovieSceneState : MonoBehaviour
{
    // ----------------------------
    // public member
    // ----------------------------

    public ScrollSoundTrig scrollSoundTring;

    /// <summary>
    /// Template row that is cloned once per guide entry, parented under grid.
    /// </summary>
    public GameObject listItemOrigin;
    public UIGrid grid;

    public GameObject movieFade;
    /// <summary>
    /// Upright and rotated outputs; a guide's movie_rotation of 0 selects movieTexture and 1
    /// selects movieTextureRot.
    /// </summary>
    public CriManaMovieMaterial movieTexture;
    public CriManaMovieMaterial movieTextureRot;
    /// <summary>
    /// Material in use for the current movie, assigned in IE_MovieStart and read by IE_MovieEndWait
    /// and MovieStop.
    /// </summary>
    private CriManaMovieMaterial movieMat;

    /// <summary>
    /// True from Play until MovieStop; it gates the skip button and tells IE_MovieStart whether to
    /// start the end watcher.
    /// </summary>
    private bool isMovieStart = false;

    public Fade fade;
    public UIWidget widgetViewGroup;
    public TweenAlpha taWidgetView;
    public Transform listGroup;
    public TweenPosition tpListGroup;

	// ----------------------------
	// private member
	// ----------------------------

	// ----------------------------
	// accessor
	// ----------------------------


	// ----------------------------
	// unit methods
	// ----------------------------

	private void Awake()
	{
        // Scroll sound stays off until IE_CreateMovieList has built the rows and let the grid
        // reposition for a frame.
        scrollSoundTring.enabled = false;
	}

	// Use this for initialization
	void Start()
	{
		SingletonMonoBehaviour<HeaderFooterManager>.Instance.Create(OnBackButton);

        // The two coroutines run side by side, so the fade-in does not wait for the list to
        // finish.
        StartCoroutine(IE_CreateMovieList());

        StartCoroutine(IE_WaitToShowStartAnimAlpha());
	}

	// Update is called once per frame
	void Update()
	{

	}

    private IEnumerator IE_WaitToShowStartAnimAlpha()
    {
        // The screen starts fully covered, then after 0.05 s fades in over 0.35 s.
        fade.SetFadeAlpha(1.0f);
        yield return new WaitForSeconds(0.05f);
        fade.FadeIn(0.35f);
    }

    private IEnumerator IE_CreateMovieList()
    {
        // One row per guide entry in list order; an empty list leaves the grid empty but the
        // tweens still play.
        List<MasterMovieGuide.Param> guides = SingletonMonoBehaviour<MasterDataManager>.Instance.master_movie_guide.param;

        foreach(var guide in guides)
        {
            GameObject newObj = (GameObject)Instantiate(listItemOrigin, Vector3.zero, Quaternion.identity);
            newObj.transform.SetParent(grid.transform);
            // SetParent keeps the world transform, so local position and scale are reset to put
            // the row at the grid origin at unit size.
            newObj.transform.localPosition = Vector3.zero;
            newObj.transform.localScale = Vector3.one;
            newObj.SetActive(true);
            MovieListItem item = newObj.GetComponent<MovieListItem>();
            item.Set(guide, OnClickListItem);

        }

        // The grid lays out its children on its own update, which the following yield gives it one
        // frame to do.
        grid.repositionNow = true;

        yield return null;

        scrollSoundTring.enabled = true;

        yield return new WaitForSeconds(0.05f);

        tpListGroup.PlayForward();

        taWidgetView.PlayForward();

    }

    private IEnumerator IE_MovieStart(string _fileName, int isRotation)
    {
        // Header/footer are hidden for playback and shown again by MovieStop.
        SingletonMonoBehaviour<HeaderFooterManager>.Instance.DisplayHf(false);

        // The mypage AISAC Volume goes to 1 while a movie plays; MovieStop sets it back to 0.
        SingletonMonoBehaviour<SoundManager>.Instance.ChangeSystemAisac("mypage", "Volume", 1f);

        // Only the matching object is active; a value other than 0 or 1 leaves both inactive while
        // movieMat falls back to movieTexture.
        movieTexture.gameObject.SetActive(isRotation == 0);
        movieTextureRot.gameObject.SetActive(isRotation == 1);
        yield return null;
        movieMat = isRotation == 1 ? movieTextureRot : movieTexture;
        // For example, a file name of op01.usm gives installTargetPath + "/Movie/op01.usm".
        string path = CriWare.installTargetPath + "/Movie/" + _fileName;
        Debug.Log("Movie Start : " + _fileName);
        // movieFade stays up until the player reports Playing, is stopped or fails, and is removed one frame later.
        movieFade.SetActive(true);
        movieMat.player.SetFile(null, path);
        // Alpha is restored to 1 because MovieStop hides the texture by setting it to 0.
        movieMat.gameObject.GetComponent<UITexture>().alpha = 1.0f;
        movieMat.Play();
        isMovieStart = true;

        // The wait ends on Playing, on a confirmed skip that clears isMovieStart, or on Error,
        // which stops the movie itself.
        while (isMovieStart && movieMat.player.status != CriMana.Player.Status.Playing)
        {
            if (movieMat.player.status == CriMana.Player.Status.Error)
            {
                MovieStop();
                break;
            }
            yield return null;
        }

        yield return null;

        movieFade.SetActive(false);

        // After an error or a skip the movie is already stopped, so only a running movie gets the
        // end watcher.
        if (isMovieStart)
            StartCoroutine(IE_MovieEndWait());


        yield return null;
    }

    private IEnumerator IE_MovieEndWait()
    {
        yield return null;

        // Polls once per frame until the player reports PlayEnd.
        while (movieMat.player.status != CriMana.Player.Status.PlayEnd)
        {
            yield return null;
        }

        MovieStop();
    }

    /// <summary>
    /// Open skip-confirmation dialog, if any; MovieStop destroys it so a movie that ends while it
    /// is open also closes it.
    /// </summary>
    private GameObject Dialog = null;
    private void MovieStop()
    {
        if (this.Dialog != null)
        {
            Destroy(this.Dialog);
            this.Dialog = null;
        }

        movieMat.Stop();
        movieMat.gameObject.GetComponent<UITexture>().alpha = 0.0f;
        isMovieStart = false;

        SingletonMonoBehaviour<HeaderFooterManager>.Instance.DisplayHf(true);

        SingletonMonoBehaviour<SoundManager>.Instance.ChangeSystemAisac("mypage", "Volume", 0);
    }
    // ----------------------------
        // other method
        // ----------------------------
    private void OnClickListItem(MasterMovieGuide.Param _param)
    {
        // The master data holds the name without extension, so op01 becomes op01.usm.
        string fileName = _param.movie_file_name + ".usm";

        StartCoroutine(IE_MovieStart(fileName, _param.movie_rotation));
    }

    public void OnMovieSkipButton()
    {
        // Presses are ignored when no movie is running.
        if (!isMovieStart)
            return;
        // The confirm action stops the movie; the cancel action does nothing, so playback
        // continues.
        this.Dialog = SingletonMonoBehaviour<DialogManager>.Instance.Open("スキップしますか?", () =>
        {
            MovieStop();
        }, () =>
        {
        });
    }

    // event
    public void OnBackButton()
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_back");

        // The menu scene is loaded only after the 0.35 s fade-out completes.
        fade.FadeOut(0.35f, () =>
        {
            SceneControl.Load(SceneType.Menu, true);
        });

    }
}
