/// <summary>
/// What opened a special offer; its name is logged as the offer's trigger id.
/// </summary>
public enum SpecialOfferTrigger
{
    LongSession,
    FirstGrant,
    Debug,
    Skyscraper,
    InsufficientFunds
}
