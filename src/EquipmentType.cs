/// <summary>
/// Kind of equipment panel; each lists its own item groups.
/// </summary>
public enum EquipmentType
{
    Jig,
    Bait,
    Lure,
    Drill,
    Rod,
    Equipment
}
