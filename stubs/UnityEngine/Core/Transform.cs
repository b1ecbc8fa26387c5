// Stand-in for Unity's Transform and RectTransform (UnityEngine): hierarchy and local/world TRS math.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
namespace UnityEngine;
public class Transform : Component, IEnumerable
{
	internal Transform m_Parent;
	internal List<Transform> m_Children = new();
	internal Vector3 m_LocalPosition = Vector3.zero, m_LocalScale = Vector3.one;
	internal Quaternion m_LocalRotation = Quaternion.identity;
	internal Transform() { }
	public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
	public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
	public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }
	public Transform parent { get { return m_Parent; } set { SetParent(value, true); } }
	public Vector3 position
	{
		get { return m_Parent is null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
		set { m_LocalPosition = m_Parent is null ? value : m_Parent.InverseTransformPoint(value); }
	}
	public Quaternion rotation
	{
		get { return m_Parent is null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
		set { m_LocalRotation = m_Parent is null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
	}
	public Vector3 lossyScale => m_Parent is null ? m_LocalScale : Mul(m_Parent.lossyScale, m_LocalScale);
	public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value, Vector3.up); } }
	public Transform root { get { var t = this; while (t.m_Parent is not null) t = t.m_Parent; return t; } }
	public int childCount => m_Children.Count;
	public Transform GetChild(int index) => m_Children[index];
	public IEnumerator GetEnumerator() => m_Children.ToArray().GetEnumerator();
	static Vector3 Mul(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
	static float Div(float a, float b) => b == 0f ? 0f : a / b;
	public Vector3 TransformPoint(Vector3 p) => position + rotation * Mul(lossyScale, p);
	public Vector3 InverseTransformPoint(Vector3 p)
	{
		Vector3 v = Quaternion.Inverse(rotation) * (p - position), s = lossyScale;
		return new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
	}
	public void SetParent(Transform p) => SetParent(p, true);
	public void SetParent(Transform p, bool worldPositionStays)
	{
		if ((object)p == m_Parent) return;
		var go = gameObject;
		bool before = go.activeInHierarchy;
		Vector3 pos = position, scale = lossyScale;
		Quaternion rot = rotation;
		m_Parent?.m_Children.Remove(this);
		m_Parent = p;
		p?.m_Children.Add(this);
		if (worldPositionStays)
		{
			position = pos; rotation = rot;
			var ps = p is null ? Vector3.one : p.lossyScale;
			m_LocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
		}
		if (!go.m_Asset && before != go.activeInHierarchy) Messages.TreeActivated(go, !before);
	}
	public Transform Find(string path)
	{
		var t = this;
		foreach (var seg in path.Split('/'))
			if ((t = t.m_Children.FirstOrDefault(c => c.name == seg)) == null) return null;
		return t;
	}
	public void SetAsFirstSibling()
	{
		if (m_Parent is null) return;
		m_Parent.m_Children.Remove(this);
		m_Parent.m_Children.Insert(0, this);
	}
	public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);
	public void LookAt(Vector3 worldPosition, Vector3 worldUp)
	{
		var d = worldPosition - position;
		if (d != Vector3.zero) rotation = Quaternion.LookRotation(d, worldUp);
	}
	public void Rotate(Vector3 eulers) => m_LocalRotation = m_LocalRotation * Quaternion.Euler(eulers);
	public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));
	internal void ReplaceWith(Transform t)
	{
		var go = gameObject;
		t.m_GameObject = go; t.m_Parent = m_Parent; t.m_Children = m_Children;
		t.m_LocalPosition = m_LocalPosition; t.m_LocalRotation = m_LocalRotation; t.m_LocalScale = m_LocalScale;
		if (m_Parent is not null) m_Parent.m_Children[m_Parent.m_Children.IndexOf(this)] = t;
		foreach (var c in m_Children) c.m_Parent = t;
		go.m_Components[0] = t;
		m_Destroyed = true;
	}
}
public sealed class RectTransform : Transform
{
	public enum Axis { Horizontal, Vertical }
	public Vector2 sizeDelta = new Vector2(100f, 100f), pivot = new Vector2(0.5f, 0.5f);
	/// <summary>
	/// Built from sizeDelta and pivot alone, so it matches Unity only when the anchors meet at one
	/// point; Unity adds the anchors' share of the parent's size, and SetSizeWithCurrentAnchors
	/// below skips that too.
	/// </summary>
	public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);
	public void SetSizeWithCurrentAnchors(Axis axis, float size)
	{
		if (axis == Axis.Horizontal) sizeDelta = new Vector2(size, sizeDelta.y); else sizeDelta = new Vector2(sizeDelta.x, size);
	}
}
