// Stand-in for Unity's script attributes (UnityEngine): markers only.
using System;
namespace UnityEngine;
[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
public class PropertyAttribute : Attribute { }
public sealed class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
public sealed class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max) { } }
[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
public sealed class SpaceAttribute : PropertyAttribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
public sealed class TextAreaAttribute : PropertyAttribute { }
[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public sealed class RequireComponent : Attribute
{
	public Type m_Type0;
	/// <summary>
	/// Unity also has two- and three-type constructors that fill m_Type1 and m_Type2, but this stub
	/// keeps one type only.
	/// </summary>
	public RequireComponent(Type requiredComponent) => m_Type0 = requiredComponent;
}
[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
[AttributeUsage(AttributeTargets.Class)] public sealed class CreateAssetMenuAttribute : Attribute { public string menuName { get; set; } public string fileName { get; set; } }
