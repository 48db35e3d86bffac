/*
 * Keeps a lobby character at the local position it had at Start. On a mouse click whose ray hits
 * an object named like this one, it shows that object's job name in its selected-type label and
 * maps the Japanese job name to a romanized job key.
 */
using UnityEngine;

public class LobbyPlayerCtrl : MonoBehaviour
{
	[SerializeField]
	private UILabel selectType;         //選択中のタイプ(文字)画面にラベル配置
	[SerializeField]
	private UILabel jobName;            //職業名画面にラベル配置

	[SerializeField]
	private PUNController punController;

	private Vector3 fastPos;            //元の座標

	void Start()
	{
		fastPos = gameObject.transform.localPosition;
	}

	void Update()
	{
		// Writing the position every frame undoes any movement from other scripts or physics while
		// this component is enabled.
		gameObject.transform.localPosition = fastPos;

		if( Input.GetMouseButtonDown( 0 ) )
		{
			Ray ray = Camera.main.ScreenPointToRay( Input.mousePosition );
			RaycastHit hit;
			if( Physics.Raycast( ray , out hit ) )
			{
				GameObject hitObj = hit.transform.gameObject;
				//タップしたオブジェクトの名前とこのスクリプトがそれているオブジェクトの名前が同じなら条件文内の処理を実行
				if( hitObj.name == gameObject.name )
				{
					//タップしたオブジェクトから職業を読み取って画面に表示
					hitObj.GetComponentsInParent< LobbyPlayerCtrl >()[ 0 ].selectType.text = hitObj.GetComponentsInParent< LobbyPlayerCtrl >()[ 0 ].jobName.text;
					string jobType = string.Empty;
					//ゲームデータで使うためにローマ字だけの文字列に変換
					switch( hitObj.GetComponentsInParent< LobbyPlayerCtrl >()[ 0 ].jobName.text )
					{
						case "戦士":
							jobType = "Warrior";
							break;
						case "魔導師":
							jobType = "Wizard";
							break;
						case "僧侶":
							jobType = "Priest";
							break;
						case "盗賊":
							jobType = "Thief";
							break;
					}
				}
			}
		}
	}
}
