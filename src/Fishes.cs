using System;

/// <summary>
/// Fish species as bit flags; the bit number is the index into FishStats.fishNames.
/// </summary>
[Flags]
public enum Fishes
{
    Perch = 1 << 0,
    Pike = 1 << 1,
    Zander = 1 << 2,
    Roach = 1 << 3,
    Bream = 1 << 4,
    Burbot = 1 << 5,
    Whitefish = 1 << 6,
    Trout = 1 << 7,
    Grayling = 1 << 8,
    Vendace = 1 << 9,
    Asp = 1 << 10,
    Ide = 1 << 11
}
