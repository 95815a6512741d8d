namespace Zalnorel.Backgammon.Store
{
    /// <summary>
    /// A store panel that shows one product and buys it through the store checkout.
    /// </summary>
    public interface IProductDisplay
    {
        void Config(ProductModel product, StoreCheckout checkout);
    }
}
