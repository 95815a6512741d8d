/*
 * Defines an asset that pairs image IDs with sprites; store displays search its array by ID to
 * find product images.
 */
#region

using UnityEngine;

#endregion

[CreateAssetMenu(menuName = "StoreConfig", fileName = "New StoreConfig")]
public class StoreConfigData : ScriptableObject
{
    [Header("Item Image Configuration")]
    public ItemImageData[] itemImages;
}

[System.Serializable]
public class ItemImageData
{
    public string imageID;
    public Sprite sprite;
}
