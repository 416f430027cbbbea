// Stand-in for the Unity engine: Transform, a GameObject's place in the hierarchy and in space.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> children = new List<Transform>();
		Transform parentTransform;
		Vector3 localPos = new Vector3(0f, 0f, 0f);
		Quaternion localRot = new Quaternion(0f, 0f, 0f, 1f);
		Vector3 localScl = new Vector3(1f, 1f, 1f);

		internal Transform()
		{
		}

		public Transform parent
		{
			get { return parentTransform; }
			set { SetParent(value, true); }
		}

		public Transform root
		{
			get { return parentTransform == null ? this : parentTransform.root; }
		}

		public int childCount
		{
			get { return children.Count; }
		}

		public void SetParent(Transform p)
		{
			SetParent(p, true);
		}

		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (ReferenceEquals(p, parentTransform)) return;
			Vector3 pos = position;
			Quaternion rot = rotation;
			Vector3 scl = lossyScale;
			bool was = go.activeInHierarchy;
			if (parentTransform != null) parentTransform.children.Remove(this);
			else Engine.RemoveRoot(go);
			parentTransform = p;
			if (p != null) p.children.Add(this);
			else Engine.AddRoot(go);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				Vector3 ps = p == null ? new Vector3(1f, 1f, 1f) : p.lossyScale;
				localScl = new Vector3(Div(scl.x, ps.x), Div(scl.y, ps.y), Div(scl.z, ps.z));
			}
			Engine.ActiveChanged(go, was);
		}

		public Transform GetChild(int index)
		{
			// An index out of range throws the list's ArgumentOutOfRangeException here, where
			// Unity throws a UnityException saying the child is out of bounds.
			return children[index];
		}

		public IEnumerator GetEnumerator()
		{
			return children.ToArray().GetEnumerator();
		}

		public void SetSiblingIndex(int index)
		{
			// A root transform keeps its place here, whereas Unity also reorders root objects
			// within the scene.
			if (parentTransform == null) return;
			List<Transform> list = parentTransform.children;
			list.Remove(this);
			list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
		}

		// A path of names split by '/'. Under a placeholder a missing child is made where the game's code spells its name.
		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				if (part.Length == 0) continue;
				Transform next = null;
				foreach (Transform c in t.children)
				{
					if (c.name == part && !c.destroyed) { next = c; break; }
				}
				if (next == null)
				{
					if (!t.go.placeholder || !Placeholders.MayMake(part)) return null;
					next = Placeholders.MakeChild(t.go, part).transform;
				}
				t = next;
			}
			return t;
		}

		public Transform FindChild(string path)
		{
			return Find(path);
		}

		public Vector3 localPosition
		{
			get { return localPos; }
			set { localPos = value; }
		}

		public Quaternion localRotation
		{
			get { return localRot; }
			set { localRot = value; }
		}

		public Vector3 localScale
		{
			get { return localScl; }
			set { localScl = value; }
		}

		public Vector3 localEulerAngles
		{
			get { return QMath.ToEuler(localRot); }
			set { localRot = QMath.Euler(value); }
		}

		public Vector3 position
		{
			get { return parentTransform == null ? localPos : parentTransform.TransformPoint(localPos); }
			set { localPos = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return parentTransform == null ? localRot : QMath.Mul(parentTransform.rotation, localRot); }
			set { localRot = parentTransform == null ? value : QMath.Mul(QMath.Inverse(parentTransform.rotation), value); }
		}

		public Vector3 eulerAngles
		{
			get { return QMath.ToEuler(rotation); }
			set { rotation = QMath.Euler(value); }
		}

		public Vector3 lossyScale
		{
			get
			{
				if (parentTransform == null) return localScl;
				Vector3 p = parentTransform.lossyScale;
				return new Vector3(p.x * localScl.x, p.y * localScl.y, p.z * localScl.z);
			}
		}

		public Vector3 forward
		{
			get { return QMath.Rotate(rotation, new Vector3(0f, 0f, 1f)); }
			set { rotation = QMath.LookRotation(value, new Vector3(0f, 1f, 0f)); }
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 s = new Vector3(p.x * localScl.x, p.y * localScl.y, p.z * localScl.z);
			Vector3 r = QMath.Rotate(localRot, s);
			Vector3 inParent = new Vector3(r.x + localPos.x, r.y + localPos.y, r.z + localPos.z);
			return parentTransform == null ? inParent : parentTransform.TransformPoint(inParent);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 inParent = parentTransform == null ? p : parentTransform.InverseTransformPoint(p);
			Vector3 d = new Vector3(inParent.x - localPos.x, inParent.y - localPos.y, inParent.z - localPos.z);
			Vector3 r = QMath.Rotate(QMath.Inverse(localRot), d);
			return new Vector3(Div(r.x, localScl.x), Div(r.y, localScl.y), Div(r.z, localScl.z));
		}

		public Vector3 TransformDirection(Vector3 d)
		{
			return QMath.Rotate(rotation, d);
		}

		public void Translate(Vector3 v)
		{
			Vector3 d = TransformDirection(v);
			Vector3 p = position;
			position = new Vector3(p.x + d.x, p.y + d.y, p.z + d.z);
		}

		public void Translate(float x, float y, float z)
		{
			Translate(new Vector3(x, y, z));
		}

		public void Rotate(Vector3 eulers)
		{
			Rotate(eulers, Space.Self);
		}

		public void Rotate(Vector3 eulers, Space relativeTo)
		{
			Quaternion q = QMath.Euler(eulers);
			if (relativeTo == Space.Self) localRot = QMath.Mul(localRot, q);
			else rotation = QMath.Mul(q, rotation);
		}

		public void LookAt(Vector3 worldPosition)
		{
			Vector3 p = position;
			Vector3 d = new Vector3(worldPosition.x - p.x, worldPosition.y - p.y, worldPosition.z - p.z);
			if (d.x * d.x + d.y * d.y + d.z * d.z < 1e-12f) return;
			rotation = QMath.LookRotation(d, new Vector3(0f, 1f, 0f));
		}

		static float Div(float a, float b)
		{
			return b == 0f ? 0f : a / b;
		}
	}
}
