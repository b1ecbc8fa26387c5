/// <summary>
/// Competition rules. Free fishing (1) has no time limit.
/// </summary>
public enum CompetitionType
{
    TotalWeight = 0,
    Free = 1,
    BiggestFish = 2,
    MostFish = 3
}
