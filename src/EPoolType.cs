/// <summary>
/// Pools of PoolCollection, in the order of its elements.
/// </summary>
public enum EPoolType
{
    Cells = 0,
    VisualizeScore = 1,
    Crystalls = 2
}
