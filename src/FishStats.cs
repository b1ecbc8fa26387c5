/// <summary>
/// Names of the fish species.
/// </summary>
public static class FishStats
{
    public const int FISH_TYPE_COUNT = 12;

    /// <summary>
    /// Names by plain index: index i names the species (Fishes)(1 &lt;&lt; i).
    /// </summary>
    public static string[] fishNames = { "Perch", "Pike", "Zander", "Roach", "Bream", "Burbot", "Whitefish", "Trout", "Grayling", "Vendace", "Asp", "Ide" };

    public static string GetFishName(Fishes fish)
    {
        for (int i = 0; i < FISH_TYPE_COUNT; i++)
        {
            if ((int)fish == 1 << i)
            {
                return fishNames[i];
            }
        }
        return fish.ToString();
    }
}
