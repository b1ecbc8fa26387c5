/// <summary>
/// One caught fish: species, weight in grams and the competition time when it was caught.
/// </summary>
public class CaughtFish
{
    public CaughtFish(Fishes type, float size, float catchTime)
    {
        Type = type;
        Size = size;
        CatchTime = catchTime;
    }

    public Fishes Type { get; private set; }

    public float Size { get; private set; }

    public float CatchTime { get; private set; }
}
