/*
 * Shows one status-effect icon with up to two up or down arrows for its stage. Set fills in the
 * slot from a BtlStatusEffect and shows it; Hide clears and hides it. Both methods index upArrows
 * and downArrows at 0 and 1, so each list needs at least two entries.
 */
using UnityEngine;
using System.Collections.Generic;

public class BtlUiStatusEffect : MonoBehaviour 
{
    public UISprite imgEffectIcon;
    public List<GameObject> upArrows;
    public List<GameObject> downArrows;

	void Start () 
    {
	
	}
	
	void Update () 
    {

	}

    public void Set(BtlStatusEffect _bse)
    {
        // Sprite names are the icon id zero-padded to two digits, so 7 becomes "07".
        imgEffectIcon.spriteName = _bse.iconId.ToString("D2");
        SetStageArrow(_bse.nowStage);
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        imgEffectIcon.spriteName = "non";
        upArrows[0].SetActive(false);
        upArrows[1].SetActive(false);
        downArrows[0].SetActive(false);
        downArrows[1].SetActive(false);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// A negative stage lights that many down arrows and a positive stage that many up arrows, from
    /// -2 to 2. Any other value leaves the arrows as they were.
    /// </summary>
    private void SetStageArrow(int _stage)
    {
        switch(_stage)
        {
            case -2:
                upArrows[0].SetActive(false);
                upArrows[1].SetActive(false);
                downArrows[0].SetActive(true);
                downArrows[1].SetActive(true);
                break;
            case -1:
                upArrows[0].SetActive(false);
                upArrows[1].SetActive(false);
                downArrows[0].SetActive(true);
                downArrows[1].SetActive(false);
                break;
            case  0:
                upArrows[0].SetActive(false);
                upArrows[1].SetActive(false);
                downArrows[0].SetActive(false);
                downArrows[1].SetActive(false);
                break;
            case  1:
                upArrows[0].SetActive(true);
                upArrows[1].SetActive(false);
                downArrows[0].SetActive(false);
                downArrows[1].SetActive(false);
                break;
            case  2:
                upArrows[0].SetActive(true);
                upArrows[1].SetActive(true);
                downArrows[0].SetActive(false);
                downArrows[1].SetActive(false);
                break;

        }
    }
}
