using System;

/// <summary>
/// プレゼントボックスの1件. getFlag 1 once received (getItemTime then); timeLimit 0 means no limit.
/// </summary>
[Serializable]
public class PresentData
{
	public int itemType;
	public int itemId;
	public int count;
	public int messageType;
	public int messageId;
	public int getFlag;
	public long getItemTime;
	public long timeLimit;
}
