// Stand-in for Unity's engine: Transform (hierarchy, sibling order, local and world position, rotation
// as Euler angles, scale) and RectTransform (anchors, pivot, size, offsets, rect).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform parentT;
		internal readonly List<Transform> children = new List<Transform>();
		internal Vector3 lp, le, ls = Vector3.one;

		public Transform parent
		{
			get { return parentT; }
			set { SetParent(value, true); }
		}

		public int childCount { get { return children.Count; } }

		public Transform GetChild(int index)
		{
			// An index out of range throws List's ArgumentOutOfRangeException here, while Unity
			// throws its own out-of-bounds exception.
			return children[index];
		}

		// By index, as Unity does, so children may be moved away while the loop runs.
		public IEnumerator GetEnumerator()
		{
			for (int i = 0; i < children.Count; i++) yield return children[i];
		}

		// A child by name (inactive ones too), or by path "a/b".
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				Transform next = null;
				foreach (Transform c in t.children)
					if (c.go.name == part) { next = c; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}

		public Transform FindChild(string name)
		{
			return Find(name);
		}

		public void SetParent(Transform parent)
		{
			SetParent(parent, true);
		}

		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if (parent == parentT) return;
			List<GameObject> tree = go.Subtree();
			bool[] was = new bool[tree.Count];
			for (int i = 0; i < tree.Count; i++) was[i] = tree[i].activeInHierarchy;
			Vector3 wp = position, we = eulerAngles, ws = lossyScale;
			if (parentT != null) parentT.children.Remove(this);
			parentT = parent;
			if (parent != null) parent.children.Add(this);
			if (worldPositionStays)
			{
				position = wp;
				eulerAngles = we;
				Vector3 ps = parent == null ? Vector3.one : parent.lossyScale;
				ls = new Vector3(ps.x == 0 ? ls.x : ws.x / ps.x, ps.y == 0 ? ls.y : ws.y / ps.y, ps.z == 0 ? ls.z : ws.z / ps.z);
			}
			Lifecycle.ActivationChanged(tree, was);
		}

		// Root objects are ordered by their place in the scene list.
		private List<Transform> Siblings()
		{
			if (parentT != null) return parentT.children;
			List<Transform> roots = new List<Transform>();
			foreach (GameObject g in EngineHost.objects)
				if (g.tr.parentT == null) roots.Add(g.tr);
			return roots;
		}

		public int GetSiblingIndex()
		{
			return Siblings().IndexOf(this);
		}

		public void SetSiblingIndex(int index)
		{
			List<Transform> sib = Siblings();
			sib.Remove(this);
			index = Math.Max(0, Math.Min(index, sib.Count));
			if (parentT != null)
			{
				sib.Insert(index, this);
				return;
			}
			EngineHost.objects.Remove(go);
			EngineHost.objects.Insert(index < sib.Count ? EngineHost.objects.IndexOf(sib[index].go) : EngineHost.objects.Count, go);
		}

		public void SetAsFirstSibling()
		{
			SetSiblingIndex(0);
		}

		public Vector3 localPosition
		{
			get { return lp; }
			set { lp = value; }
		}

		public Vector3 localScale
		{
			get { return ls; }
			set { ls = value; }
		}

		public Vector3 localEulerAngles
		{
			get { return le; }
			set { le = new Vector3(Deg(value.x), Deg(value.y), Deg(value.z)); }
		}

		public Vector3 position
		{
			get { return parentT == null ? lp : parentT.TransformPoint(lp); }
			set { lp = parentT == null ? value : parentT.InverseTransformPoint(value); }
		}

		// World angles add up along the parents (exact for turns about one axis, as a 2D game makes).
		public Vector3 eulerAngles
		{
			get { return parentT == null ? le : Add(parentT.eulerAngles, le); }
			set { localEulerAngles = parentT == null ? value : value - parentT.eulerAngles; }
		}

		public Vector3 lossyScale
		{
			// Scales are multiplied axis by axis and the parents' rotations are ignored. Unity's
			// lossyScale also takes those rotations into account, so the two differ under a
			// rotated parent whose scale axes are unequal.
			get { return parentT == null ? ls : Vector3.Scale(parentT.lossyScale, ls); }
		}

		public Vector3 TransformPoint(Vector3 position)
		{
			Vector3 v = Rotate(le, Vector3.Scale(ls, position), false) + lp;
			return parentT == null ? v : parentT.TransformPoint(v);
		}

		public Vector3 InverseTransformPoint(Vector3 position)
		{
			Vector3 v = (parentT == null ? position : parentT.InverseTransformPoint(position)) - lp;
			v = Rotate(le, v, true);
			return new Vector3(ls.x == 0 ? 0 : v.x / ls.x, ls.y == 0 ? 0 : v.y / ls.y, ls.z == 0 ? 0 : v.z / ls.z);
		}

		private static float Deg(float a)
		{
			a %= 360f;
			return a < 0 ? a + 360f : a;
		}

		private static Vector3 Add(Vector3 a, Vector3 b)
		{
			return new Vector3(Deg(a.x + b.x), Deg(a.y + b.y), Deg(a.z + b.z));
		}

		// Unity's Euler order: about z, then x, then y; inverse undoes it in reverse.
		private static Vector3 Rotate(Vector3 euler, Vector3 v, bool inverse)
		{
			double s = inverse ? -Math.PI / 180 : Math.PI / 180;
			double x = v.x, y = v.y, z = v.z;
			if (!inverse) Turn(ref x, ref y, euler.z * s);
			else Turn(ref z, ref x, euler.y * s);
			Turn(ref y, ref z, euler.x * s);
			if (!inverse) Turn(ref z, ref x, euler.y * s);
			else Turn(ref x, ref y, euler.z * s);
			return new Vector3((float)x, (float)y, (float)z);
		}

		private static void Turn(ref double a, ref double b, double angle)
		{
			if (angle == 0) return;
			double c = Math.Cos(angle), s = Math.Sin(angle), na = a * c - b * s;
			b = a * s + b * c;
			a = na;
		}

		// AddComponent<RectTransform>() puts a RectTransform in place of the plain Transform.
		internal void BecomeRect()
		{
			RectTransform rt = new RectTransform();
			rt.go = go;
			rt.lp = lp; rt.le = le; rt.ls = ls;
			rt.parentT = parentT;
			if (parentT != null) parentT.children[parentT.children.IndexOf(this)] = rt;
			foreach (Transform c in children) { c.parentT = rt; rt.children.Add(c); }
			go.tr = rt;
			go.components[0] = rt;
			destroyed = true;
		}
	}

	public sealed class RectTransform : Transform
	{
		public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

		// A root rect (a canvas) lies in a parent the size of the screen.
		private Vector2 ParentSize()
		{
			if (parentT is RectTransform p)
			{
				Rect r = p.rect;
				return new Vector2(r.width, r.height);
			}
			return new Vector2(Screen.width, Screen.height);
		}

		// Where anchoredPosition (0,0) lies in the parent's local space.
		private Vector2 AnchorPoint()
		{
			Vector2 ps = ParentSize();
			Vector2 pp = parentT is RectTransform p ? p.pivot : new Vector2(0.5f, 0.5f);
			float ax = anchorMin.x + (anchorMax.x - anchorMin.x) * pivot.x;
			float ay = anchorMin.y + (anchorMax.y - anchorMin.y) * pivot.y;
			return new Vector2(ps.x * (ax - pp.x), ps.y * (ay - pp.y));
		}

		public Vector2 anchoredPosition
		{
			get { Vector2 a = AnchorPoint(); return new Vector2(lp.x - a.x, lp.y - a.y); }
			set { Vector2 a = AnchorPoint(); lp = new Vector3(value.x + a.x, value.y + a.y, lp.z); }
		}

		public Vector2 offsetMin
		{
			get { return anchoredPosition - Vector2.Scale(sizeDelta, pivot); }
			set
			{
				Vector2 d = value - offsetMin;
				sizeDelta -= d;
				anchoredPosition += Vector2.Scale(d, Vector2.one - pivot);
			}
		}

		public Vector2 offsetMax
		{
			get { return anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot); }
			set
			{
				Vector2 d = value - offsetMax;
				sizeDelta += d;
				anchoredPosition += Vector2.Scale(d, pivot);
			}
		}

		public Rect rect
		{
			get
			{
				Vector2 ps = ParentSize();
				float w = ps.x * (anchorMax.x - anchorMin.x) + sizeDelta.x;
				float h = ps.y * (anchorMax.y - anchorMin.y) + sizeDelta.y;
				return new Rect(-pivot.x * w, -pivot.y * h, w, h);
			}
		}
	}
}
