namespace Obnerix
{
    /// <summary>
    /// Состояние скина в магазине: index into ColorManager._skinsInShop.
    /// </summary>
    public enum ESkinState
    {
        Disable = 0,
        Buyed = 1
    }
}
