// Stand-in for Unity's UnityEngine.Serialization: the rename marker only.
using System;
namespace UnityEngine.Serialization;
[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
public class FormerlySerializedAsAttribute : Attribute { public FormerlySerializedAsAttribute(string oldName) { } }
