/*
 * One present row, showing the item name and its count prefixed with x, for example x3.
 */
using UnityEngine;
using UnityEngine.UI;

public class PresentGetListItem : MonoBehaviour
{
	public UILabel lblName;
	public UILabel lblCnt;
	void Start()
	{
	}
	
	void Update()
	{
	}

	public void Set(string _name, string _cnt)
	{
		lblName.text = _name;
		lblCnt.text = "x" + _cnt;
	}
}
