// Stand-in for the engine's Transform and RectTransform: a parent/child hierarchy of local position, rotation and
// scale, with world values that follow the parents. A RectTransform's anchors and pivot sit at the centre, so its
// anchoredPosition is its local x, y and its rect is centred on it.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		[SerializeField] internal Vector3 m_LocalPosition;
		[SerializeField] internal Quaternion m_LocalRotation = Quaternion.identity;
		[SerializeField] internal Vector3 m_LocalScale = Vector3.one;
		internal Transform parentT;
		internal List<Transform> children = new List<Transform>();

		protected Transform() { }

		public Transform parent
		{
			get { return parentT; }
		}

		internal Transform root
		{
			get
			{
				Transform t = this;
				while ((object)t.parentT != null) t = t.parentT;
				return t;
			}
		}

		public void SetParent(Transform parent) { SetParent(parent, true); }

		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if (ReferenceEquals(parent, parentT)) return;
			for (Transform t = parent; (object)t != null; t = t.parentT)
			{
				if (ReferenceEquals(t, this)) return; // would make a loop
			}
			bool wasActive = go.activeInHierarchy;
			Vector3 worldPosition = position;
			Quaternion worldRotation = rotation;
			Vector3 worldScale = lossyScale;
			if ((object)parentT != null) parentT.children.Remove(this);
			parentT = parent;
			if ((object)parent != null) parent.children.Add(this);
			if (worldPositionStays)
			{
				position = worldPosition;
				rotation = worldRotation;
				m_LocalScale = (object)parent == null ? worldScale : Vector3.Unscale(worldScale, parent.lossyScale);
			}
			Host.HierarchyChanged(go, wasActive);
		}

		public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
		public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
		public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }

		public Vector3 position
		{
			get { return (object)parentT == null ? m_LocalPosition : parentT.ToWorld(m_LocalPosition); }
			set { m_LocalPosition = (object)parentT == null ? value : parentT.ToLocal(value); }
		}

		public Quaternion rotation
		{
			get { return (object)parentT == null ? m_LocalRotation : Quaternion.Mul(parentT.rotation, m_LocalRotation); }
			set { m_LocalRotation = (object)parentT == null ? value : Quaternion.Mul(Quaternion.Inverse(parentT.rotation), value); }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 localEulerAngles
		{
			get { return m_LocalRotation.eulerAngles; }
			set { m_LocalRotation = Quaternion.Euler(value); }
		}

		public Vector3 lossyScale
		{
			get { return (object)parentT == null ? m_LocalScale : Vector3.Scale(parentT.lossyScale, m_LocalScale); }
		}

		// A point in this transform's space to world space.
		internal Vector3 ToWorld(Vector3 p)
		{
			Vector3 q = m_LocalPosition + Quaternion.Rotate(m_LocalRotation, Vector3.Scale(m_LocalScale, p));
			return (object)parentT == null ? q : parentT.ToWorld(q);
		}

		// A world point to this transform's space.
		internal Vector3 ToLocal(Vector3 world)
		{
			Vector3 q = (object)parentT == null ? world : parentT.ToLocal(world);
			Vector3 r = Quaternion.Rotate(Quaternion.Inverse(m_LocalRotation), q - m_LocalPosition);
			return Vector3.Unscale(r, m_LocalScale);
		}

		// The children at the time of the call, so the loop may reparent or destroy them.
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
	}

	public sealed class RectTransform : Transform
	{
		[SerializeField] Vector2 m_SizeDelta = new Vector2(100f, 100f);

		RectTransform() { }

		public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }

		public Vector2 anchoredPosition
		{
			get { return new Vector2(m_LocalPosition.x, m_LocalPosition.y); }
			set { m_LocalPosition = new Vector3(value.x, value.y, m_LocalPosition.z); }
		}

		public Rect rect { get { return new Rect(-0.5f * m_SizeDelta.x, -0.5f * m_SizeDelta.y, m_SizeDelta.x, m_SizeDelta.y); } }
	}
}
