/*
 * Serializable data for one promoted app (title, store identifiers, image resource name), plus a
 * list wrapper whose constructor leaves the list empty but never null.
 */
using System.Collections.Generic;

[System.Serializable]
public class CrossPromotionInfo
{
    public string title;
    public string appleStoreID;
    public string googlePLayID;
    public string ImageName;

    public CrossPromotionInfo()
    {
        title = "New promotional game";
    }
}

public class CrossPromotionInfoArray
{
    public List<CrossPromotionInfo> info;
    public CrossPromotionInfoArray()
    {
        info = new List<CrossPromotionInfo>();
    }
}
