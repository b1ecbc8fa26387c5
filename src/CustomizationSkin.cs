/*
 * A buyable angler skin wrapping the FishermanSkin that GetSkin returns.
 */
using System;

[Serializable]
public class CustomizationSkin : CustomizationObject
{
    public FishermanSkin skin;
}
