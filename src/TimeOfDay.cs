/// <summary>
/// Time of day of a competition; the numbers are sent over the network and stored in host tags.
/// </summary>
public enum TimeOfDay
{
    Morning = 0,
    Noon = 1,
    Evening = 2,
    Night = 3
}
