/*
 * Shares one T per type. When nothing is cached, or the cached object was destroyed, Instance
 * finds a T in the scene, or else adds one to a new GameObject named after T.
 */
using UnityEngine;

/// <summary>
/// Singletonの実装.
/// 継承しているクラス内では Instanceを呼ぶだけで、自身を取得できる.
/// </summary>
public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T instance;

	/// <summary>
	/// インスタンスを所持しているかを調べる
	/// </summary>
	public static T Instance
	{
		get
		{
			if( instance == null ){
				
				instance = (T) FindObjectOfType(typeof(T));

				if( instance == null ){
					Debug.Log( typeof(T) + "is nothing to Create" );
					GameObject workingGameObject = new GameObject( typeof(T).Name );
					instance = workingGameObject.AddComponent<T>();
				}
			}
			return instance;
		}
	}
}
