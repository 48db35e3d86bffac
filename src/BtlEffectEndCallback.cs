using UnityEngine;

/// <summary>
/// バトルエフェクト 挙動終了時発火
/// </summary>
public class BtlEffectEndCallback : MonoBehaviour
{
    /// <summary>
    /// スタート
    /// </summary>
    void Start()
    {

    }

    /// <summary>
    /// アップデート
    /// </summary>
    void Update()
    {

    }
}
