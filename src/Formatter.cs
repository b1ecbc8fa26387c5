using System.Globalization;

/// <summary>
/// Text for money, fish weights (grams), distances (meters) and play time (seconds), in the units
/// the player chose in the settings.
/// </summary>
public static class Formatter
{
    const float GRAMS_PER_POUND = 453.592f;
    const float METERS_PER_FOOT = 0.3048f;
    static readonly CultureInfo culture = CultureInfo.InvariantCulture;

    /// <summary>
    /// Plain digits, so the money label can read the value back.
    /// </summary>
    public static string Money(int amount)
    {
        return amount.ToString(culture);
    }

    public static string FishWeight(this float grams)
    {
        return Weight(grams, "0.00");
    }

    public static string FishWeight(this int grams)
    {
        return Weight(grams, "0.00");
    }

    public static string FishWeightRounded(float grams)
    {
        return Weight(grams, "0.0");
    }

    static string Weight(float grams, string format)
    {
        if (Configure.Instance.WeightInLBs)
        {
            return (grams / GRAMS_PER_POUND).ToString(format, culture) + " lb";
        }
        if (grams < 1000f)
        {
            return grams.ToString("0", culture) + " g";
        }
        return (grams / 1000f).ToString(format, culture) + " kg";
    }

    public static string Distance(this float meters)
    {
        if (Configure.Instance.DistanceInFeet)
        {
            return (meters / METERS_PER_FOOT).ToString("0", culture) + " ft";
        }
        if (meters < 1000f)
        {
            return meters.ToString("0", culture) + " m";
        }
        return (meters / 1000f).ToString("0.00", culture) + " km";
    }

    public static string PlayTime(this float seconds)
    {
        int s = (int)seconds;
        return string.Format(culture, "{0}:{1:00}:{2:00}", s / 3600, s / 60 % 60, s % 60);
    }
}
