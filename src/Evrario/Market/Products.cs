namespace EvrarioObjects
{
    /// <summary>
    /// The game's product catalogue, registered with the ProductManager: it names the no-ads and
    /// subscription products that the current settings select.
    /// </summary>
    public abstract class Products
    {
        /// <summary>
        /// Client id of the no-ads product.
        /// </summary>
        public abstract string GetNoAdsProduct();

        /// <summary>
        /// Object id of the subscription product.
        /// </summary>
        public abstract string GetSubscriptionProductID();
    }

    /// <summary>
    /// Base of the game's inventory item catalogue, which names the items that it checks.
    /// </summary>
    public abstract class InventoryItems
    {
    }
}
