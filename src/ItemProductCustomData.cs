/// <summary>
/// Serializable plain data: an image entry with an index and an ID string, and two boolean product
/// flags.
/// </summary>
[System.Serializable]
public class ItemProductCustomData
{
    public ItemProductImage image;
    public ItemProductFlags flags;
}

[System.Serializable]
public class ItemProductImage
{
    public int index;
    public string imageID;
}

[System.Serializable]
public class ItemProductFlags
{
    public bool bestValue;
    public bool mostPopular;
}
