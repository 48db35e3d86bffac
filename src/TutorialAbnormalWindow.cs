/*
 * Shows a queue of status-ailment tips one at a time in a tutorial dialog. SetMessageList stores
 * the list and a completion callback, then starts the sequence. Each tip goes through SetMessage,
 * which sets the picture, name label and icon for the ailment and looks up its text by progress id
 * in tutorialText. When the dialog for a tip finishes, a coroutine waits a few frames and then
 * advances. After the last entry, the window hides itself and runs the stored callback.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class TutorialAbnormalWindow : MonoBehaviour 
{
    public TutorialText tutorialText;
    public UITexture texAbnormal;
    public UISprite imgAbnormalIcon;
    public UILabel lblAbnormalName;
    public GameObject endGear;
    public DialogMessage dialogMessage;

    /// <summary>
    /// Entries are integer values cast to BattleTypes.AbnormalTips; index is the position of the
    /// tip currently shown.
    /// </summary>
    List<int> showList;
    int index;
    Action callback;

    void Start()
    {
    }

    void Update()
    {	
    }

    public void SetMessageList(List<int> _list, Action _callback)
    {
		Debug.Log("-- SetMessageList");

        callback = _callback;
        showList = _list;
        // Starts at -1 so that the increment in NextShowMessage lands on the first entry, 0.
        index = -1;
        NextShowMessage();
    }

    void NextShowMessage()
    {
		Debug.Log("++ NextShowMessage");

        this.index++;

        // Example: with 3 entries, indices 0, 1 and 2 are shown, and when index reaches 3 the
        // window closes and the callback runs. An empty list closes at once, inside
        // SetMessageList.
        if (this.showList.Count <= this.index)
        {
			this.gameObject.SetActive(false);
            callback();
            return;
        }

        SetMessage((BattleTypes.AbnormalTips)this.showList[this.index], () => 
        {
			Debug.Log("++ Tap Next Message");

			// Advancing is deferred through a coroutine on this component rather than called
			// directly from inside the dialog's completion callback.
			StartCoroutine(IE_NextShowMessage(5));
			return;
        });
    }

    /// <summary>
    /// Yields one frame per count, so a wait of 5 delays the next tip by five frames, and a wait of
    /// 0 advances in the same frame.
    /// </summary>
    IEnumerator IE_NextShowMessage(int _wait)
    {
        while (_wait != 0)
        {
            --_wait;
            yield return null;
        }

        NextShowMessage();
    }

    public void SetMessage(BattleTypes.AbnormalTips _type, Action _callback)
    {
        TutorialText.Param param = null;

        switch (_type)
        {
            case BattleTypes.AbnormalTips.Poison:
                this.texAbnormal.mainTexture = Resources.Load("Textures/DebufTips/12") as Texture;
                this.lblAbnormalName.text = "毒状態";
                this.imgAbnormalIcon.spriteName = "33";
                param = GetTextMessage(50);
                break;

            case BattleTypes.AbnormalTips.Paralysis:
                this.texAbnormal.mainTexture = Resources.Load("Textures/DebufTips/16") as Texture;
                this.lblAbnormalName.text = "まひ状態";
                this.imgAbnormalIcon.spriteName = "34";
                param = GetTextMessage(52);
                break;

            case BattleTypes.AbnormalTips.Darkness:
                this.texAbnormal.mainTexture = Resources.Load("Textures/DebufTips/13") as Texture;
                this.lblAbnormalName.text = "暗闇状態";
                this.imgAbnormalIcon.spriteName = "35";
                param = GetTextMessage(55);
                break;

            case BattleTypes.AbnormalTips.Silence:
                this.texAbnormal.mainTexture = Resources.Load("Textures/DebufTips/15") as Texture;
                this.lblAbnormalName.text = "沈黙状態";
                this.imgAbnormalIcon.spriteName = "36";
                param = GetTextMessage(54);
                break;

            case BattleTypes.AbnormalTips.Fog:
                this.texAbnormal.mainTexture = Resources.Load("Textures/DebufTips/17") as Texture;
                this.lblAbnormalName.text = "混乱状態";
                this.imgAbnormalIcon.spriteName = "37";
                param = GetTextMessage(53);
                break;

            case BattleTypes.AbnormalTips.Sleep:
                this.texAbnormal.mainTexture = Resources.Load("Textures/DebufTips/14") as Texture;
                this.lblAbnormalName.text = "睡眠状態";
                this.imgAbnormalIcon.spriteName = "38";
                param = GetTextMessage(51);
                break;
        }

        // GetTextMessage returns the Param stored in tutorialText itself, so this clears
        // char_pattern on that shared object.
        param.char_pattern = string.Empty;

        // The same dialog is reused for every tip, so its end flag and typewriter are reset before
        // it receives the next text.
        dialogMessage.isMessageEnd = false;
        dialogMessage.typewriter.Reset();

        // On dialog completion, the caller's callback runs first and endGear is shown afterwards.
        dialogMessage.Set(param, () => 
        {
            _callback();
            this.endGear.SetActive(true);
        }, Vector3.zero, DialogMessage.Size.Normal, false);

        // The window is activated only after all of its content has been set.
        this.gameObject.SetActive(true);
    }

    TutorialText.Param GetTextMessage(int _progresId)
    {
        // Linear scan that returns the first Param with a matching progress_id, or null if none
        // matches.
        foreach ( TutorialText.Param param in tutorialText.param )
        {
            if (param.progress_id == _progresId)
            {
                return param;
            }
        }
        return null;
    }
}
