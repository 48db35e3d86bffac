using System;
using System.Collections.Generic;

/// <summary>
/// Sphere progress of one unit or accessory (the key at the same index): the cells learned.
/// </summary>
[Serializable]
public class ResLearnSphereValues
{
    public List<int> honeycomb_ids;
}
