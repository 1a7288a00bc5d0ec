namespace Evrario
{
    /// <summary>
    /// Ids shared between the SDK and the game.
    /// </summary>
    public static class Constants
    {
        public static class PlacementIds
        {
            public const string AD_FOR_COINS = "ad_for_coins";
        }

        public static class CurrencyAdminKeys
        {
            public const string COIN = "coin";
        }
    }
}
