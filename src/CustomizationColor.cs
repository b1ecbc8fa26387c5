/*
 * A buyable angler color; its button's image shows it.
 */
using System;
using UnityEngine;

[Serializable]
public class CustomizationColor : CustomizationObject
{
    public Color color;
}
