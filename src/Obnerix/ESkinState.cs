namespace Obnerix
{
    /// <summary>
    /// A skin's state in the shop: index into ColorManager._skinsInShop.
    /// </summary>
    public enum ESkinState
    {
        Disable = 0,
        Buyed = 1
    }
}
