/*
 * Keeps exactly one of two tab objects shown: Set(true) shows the active one, Set(false) the
 * normal one.
 */
using UnityEngine;

public class SwitchTabSetting : MonoBehaviour
{
	public GameObject normalBtn;

	public GameObject activeBtn;

	public void Set(bool flag)
	{
		if (flag)
		{
			normalBtn.SetActive(false);
			activeBtn.SetActive(true);
		}
		else
		{
			normalBtn.SetActive(true);
			activeBtn.SetActive(false);
		}
	}

	public GameObject GetNormalObj()
	{
		return normalBtn;
	}

	public GameObject GetActiveObj()
	{
		return activeBtn;
	}
}
