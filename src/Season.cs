/// <summary>
/// Season of a competition; the numbers are sent over the network and stored in host tags.
/// </summary>
public enum Season
{
    Autumn = 0,
    Winter = 1,
    Spring = 2
}
