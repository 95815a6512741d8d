/// <summary>
/// Kind of store panel a purchase came from, chosen by StoreCheckout from the product's tags.
/// </summary>
public enum StorePanelType
{
    WildDice,
    Reroll,
    DoubleSix,
    DoubleXP,
    Bundle,
    Coins
}
