using System;
using UnityEngine;

[Serializable]
public class CustomizationCharm : CustomizationObject
{
    /// <summary>Prefab of the charm; none for no charm.</summary>
    public GameObject charmObject;
    public Vector3 rotation;
    public float scaleMultiplier = 1f;
}
