namespace Zalnorel.Backgammon.Store
{
    /// <summary>
    /// The PlayFab stores that the store displays show; StoreDisplayBase maps each to its store id.
    /// </summary>
    public enum ItemStoreType
    {
        PowerUps,
        Coins,
        Bundles,
        NewPlayerOffer
    }
}
