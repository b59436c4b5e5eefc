/// <summary>
/// Indexes of DatabaseManager.perk.item
/// </summary>
public enum Perk
{
    Vest1,
    Vest2,
    Vest3,
    Magazine,
    ZoomScope1,
    ZoomScope2,
    ZoomScope3
}
