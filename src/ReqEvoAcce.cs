//----------------------------------------------------------------------------
using System.Collections.Generic;

public class ReqEvoAcce
{
    public uint user_id;
    public int target_unique_accessory_id;
    /// <summary>
    /// Has no initializer, so it stays null until the caller assigns a list.
    /// </summary>
    public List<int> accessory_ids_for_material;
}
