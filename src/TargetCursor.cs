using UnityEngine;

/// <summary>
/// 選択カーソルのスクリプト
/// </summary>
public class TargetCursor : MonoBehaviour
{
    float angle; // 回転角度を記録する
    public float radius = 1f;  // 半径
    public float angularVelocity = 480;  // 角速度[度/秒]
    public Vector3 destination = new Vector3(0, 0.5f, 0);  // 目的地
    Vector3 position = new Vector3(0, 0.5f, 0);

    /// <summary>
    /// 座標を設定
    /// </summary>
    /// <param name="iPosition"></param>
    public void SetPosition(Vector3 iPosition)
    {
        this.destination = iPosition;
        // The height is pinned to 0.5 whatever y is passed.
        this.destination.y = 0.5f;
    }

    // Use this for initialization
    void Start()
    {
        this.SetPosition(transform.position);

        // The cursor snaps to its start point so it does not glide in from the default position.
        this.position = this.destination;  // 初期化せずに目的地を設定する
    }

    // Update is called once per frame
    void Update()
    {
        // Each frame it covers a tenth of the remaining distance: from 10 units away it moves 1,
        // then 0.9, and the pace follows the frame rate.
        this.position = this.position + (this.destination - this.position) / 10;  // 尻尾の位置を計算する
        this.angle += this.angularVelocity * Time.deltaTime;  // 回転角度を計算する
        Quaternion rotation = Quaternion.Euler(0, this.angle, 0);  // 回転を表すQuaternionを計算する
        Vector3 pos = new Vector3(0, 0, radius);

        Vector3 rotatedPosition = rotation * pos;  // 相対的な位置を計算する
        // The circling offset of length radius is added to the lagging centre.
        this.transform.localPosition = this.position + rotatedPosition;  // 絶対的な位置に変換する
    }
}
