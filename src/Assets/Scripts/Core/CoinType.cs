namespace Assets.Scripts.Core
{
    /// <summary>Defines types of coins.</summary>
    public enum CoinType 
    {
        /// <summary>Small coin.</summary>
        Coin,
        /// <summary>Big coin worth 5 coins.</summary>
        BigCoin,
        /// <summary>Chest that contains a few coins.</summary>
        Chest
    }
}
