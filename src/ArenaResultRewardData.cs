using System.Collections.Generic;

public class ArenaResultRewardItemData
{
    public int arena_id;
    public int class_id;
    public int item_type;
    public int item_id;
    public int item_count;
}

public class ArenaResultRewardData
{
    /// <summary>
    /// Each class id appears once, in the order it was first met. Walk this list to read
    /// rewardItems in a stable order.
    /// </summary>
    public List<int> rewardClassKeys;
    public Dictionary<int, List<ArenaResultRewardItemData>> rewardItems;


    public void Construct(string _reward)
    {
        UnityEngine.Debug.Log("_reward : " + _reward);
        this.rewardClassKeys = new List<int>();
        this.rewardItems = new Dictionary<int, List<ArenaResultRewardItemData>>();

        if (_reward == null || _reward == string.Empty)
        {
            return;
        }

        string[] rewardClass = _reward.Split('\u0002');
        foreach (string item in rewardClass)
        {
            string[] rewardWithClass = item.Split('\u0001');
            foreach (string ritem in rewardWithClass)
            {
                string[] word = ritem.Split('\t');

                ArenaResultRewardItemData data = new ArenaResultRewardItemData();
                data.arena_id = int.Parse(word[0]);
                data.class_id = int.Parse(word[1]);
                data.item_type = int.Parse(word[2]);
                data.item_id = int.Parse(word[3]);
                data.item_count = int.Parse(word[4]);

                if (!this.rewardItems.ContainsKey(data.class_id))
                {
                    var list = new List<ArenaResultRewardItemData>();
                    list.Add(data);
                    this.rewardItems.Add(data.class_id, list);
                    this.rewardClassKeys.Add(data.class_id);
                }
                else
                {
                    this.rewardItems[data.class_id].Add(data);
                }
            }
        }
    }
}
