using System;
using UnityEngine;

[Serializable]
public class CustomizationHat : CustomizationObject
{
    /// <summary>Prefab of the hat; none for a bare head.</summary>
    public GameObject hatObject;
}
