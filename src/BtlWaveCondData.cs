using System;

/// <summary>
/// ウェーブ条件 (MasterWave.Param.cond のJSON)。BattleSceneManager がウェーブIDごとに保持する
/// </summary>
[Serializable]
public class BtlWaveCondData
{
}
