/*
 * Lists received presents by cloning a template row for each entry under a grid, then asks the
 * grid to lay the rows out.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class DialogPresentAllGet : MonoBehaviour
{
	public UILabel lblNonGetItem;
	public UIGrid grid;
	public GameObject listItemOrigin;
	void Start()
	{
	}
	
	void Update()
	{
	}

	public void Set(List<List<string>> _list)
	{
		foreach (var item in _list)
		{
			GameObject itemObj = Object.Instantiate(listItemOrigin, Vector3.zero, Quaternion.identity) as GameObject;
			itemObj.transform.SetParent(grid.transform);
			itemObj.transform.localPosition = Vector3.zero;
			itemObj.transform.localScale = Vector3.one;

			itemObj.SetActive(true);

			var listScript = itemObj.GetComponent<PresentGetListItem>();
			// Each entry needs at least two strings, the name at index 0 and the count at 1; a
			// shorter entry throws.
			listScript.Set(item[0], item[1]);
		}

		grid.repositionNow = true;
	}

	public void OnOkButton()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
		Destroy(this.gameObject);
	}
}
