using System;

/// <summary>
/// A fishing map: its level id (also the name of its scene) and its display name.
/// </summary>
[Serializable]
public class MapInformation
{
    public string mapId;
    public string name;
}
