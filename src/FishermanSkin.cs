using System;
using UnityEngine;

/// <summary>
/// Body of the angler model: mesh, material and which character prefab it fits.
/// </summary>
[Serializable]
public class FishermanSkin
{
    public bool isMale;
    public Mesh mesh;
    public Material material;
}
