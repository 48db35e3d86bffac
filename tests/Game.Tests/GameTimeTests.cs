/*
 * Tests the game clock: it advances with engine frames, 60 frames moving it 2 seconds, and it
 * reads Unix time at UTC+9.
 */
using UnityEngine;
using Xunit;

public class GameTimeTests : GameTest
{
	[Fact]
	public void ServerTimeRunsOnWithTheFrames()
	{
		GameTimeManager clock = GameTimeManager.Instance;
		clock.SetGameTime(1500000000L);
		// 60 frames move the clock on by exactly 2 seconds.
		Engine.Run(60);
		Assert.Equal(1500000002L, clock.GetTimeToUnixTime());
	}

	[Fact]
	public void UnixTimeIsReadAsJapanTime()
	{
		GameTimeManager clock = GameTimeManager.Instance;
		// Unix time 0 falls at 09:00, and reading that string back gives 0.
		Assert.Equal(9, clock.UnixTimeToDateTime(0).Hour);
		Assert.Equal(0L, clock.StringToUnixTime("1970/01/01 09:00:00"));
	}
}
