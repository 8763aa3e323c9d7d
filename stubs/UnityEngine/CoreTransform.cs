// Stand-in for Unity's Transform and RectTransform: the hierarchy with real local / world maths and
// RectTransform rects from sizeDelta, pivot and anchors; only the members the game's scripts call.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentField;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 localPositionField;
        Quaternion localRotationField = Quaternion.identity;
        Vector3 localScaleField = Vector3.one;

        internal virtual Vector3 LocalPos { get { return localPositionField; } set { localPositionField = value; } }

        public Vector3 localPosition { get { return LocalPos; } set { LocalPos = value; } }
        public Quaternion localRotation { get { return localRotationField; } set { localRotationField = value; } }
        public Vector3 localScale { get { return localScaleField; } set { localScaleField = value; } }
        public Vector3 localEulerAngles { get { return localRotationField.eulerAngles; } set { localRotationField = Quaternion.Euler(value); } }

        public Transform parent { get { return parentField; } set { SetParent(value, true); } }
        public Transform root { get { var t = this; while (t.parentField != null) t = t.parentField; return t; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        /// <summary>
        /// Enumerates a copy of the child list, so children added, removed or reordered during a
        /// foreach do not change that loop; Unity's Transform enumerator reads the live children by
        /// index.
        /// </summary>
        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }
        /// <summary>
        /// A root transform always gives 0 here and the SetAs…Sibling calls leave it unmoved,
        /// unlike Unity, where root objects have an order among the scene's roots.
        /// </summary>
        public int GetSiblingIndex() { return parentField == null ? 0 : parentField.children.IndexOf(this); }
        public void SetAsLastSibling() { if (parentField != null) { parentField.children.Remove(this); parentField.children.Add(this); } }
        public void SetAsFirstSibling() { if (parentField != null) { parentField.children.Remove(this); parentField.children.Insert(0, this); } }
        /// <summary>
        /// Only direct children whose name equals n exactly are matched, so a path such as "a/b"
        /// finds nothing here, while Unity's Find follows such a path down the hierarchy.
        /// </summary>
        public Transform Find(string n) { return children.FirstOrDefault(c => c.gameObject.name == n); }

        public Vector3 position
        {
            get { return parentField == null ? LocalPos : parentField.TransformPoint(LocalPos); }
            set { LocalPos = parentField == null ? value : parentField.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return parentField == null ? localRotationField : parentField.rotation * localRotationField; }
            set { localRotationField = parentField == null ? value : Quaternion.Inverse(parentField.rotation) * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        /// <summary>
        /// Multiplies the local scales axis by axis and ignores every rotation, so under a rotated
        /// parent with non-uniform scale this differs from Unity, whose lossyScale is taken from
        /// the rotated world matrix.
        /// </summary>
        public Vector3 lossyScale
        {
            get { return parentField == null ? localScaleField : Vector3.Scale(parentField.lossyScale, localScaleField); }
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            var local = LocalPos + localRotationField * Vector3.Scale(localScaleField, p);
            return parentField == null ? local : parentField.TransformPoint(local);
        }
        public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var local = parentField == null ? p : parentField.InverseTransformPoint(p);
            return Unscale(Quaternion.Inverse(localRotationField) * (local - LocalPos));
        }
        public Vector3 InverseTransformPoint(float x, float y, float z) { return InverseTransformPoint(new Vector3(x, y, z)); }
        public Vector3 TransformVector(Vector3 v)
        {
            var local = localRotationField * Vector3.Scale(localScaleField, v);
            return parentField == null ? local : parentField.TransformVector(local);
        }
        public Vector3 InverseTransformVector(Vector3 v)
        {
            var local = parentField == null ? v : parentField.InverseTransformVector(v);
            return Unscale(Quaternion.Inverse(localRotationField) * local);
        }
        public Vector3 TransformDirection(Vector3 v) { return rotation * v; }

        Vector3 Unscale(Vector3 v)
        {
            var s = localScaleField;
            return new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z);
        }

        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == (object)parentField) return;
            bool wasActive = gameObject.activeInHierarchy;
            Vector3 wp = position; Quaternion wr = rotation; Vector3 ws = lossyScale;
            DetachFromParent();
            AttachTo(p);
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                if (p != null)
                {
                    var ps = p.lossyScale;
                    localScaleField = new Vector3(ps.x == 0 ? 0 : ws.x / ps.x, ps.y == 0 ? 0 : ws.y / ps.y, ps.z == 0 ? 0 : ws.z / ps.z);
                }
                else localScaleField = ws;
            }
            World.ActiveChanged(gameObject, wasActive);
        }

        internal void DetachFromParent()
        {
            if (parentField != null) parentField.children.Remove(this);
            parentField = null;
        }
        internal void AttachTo(Transform p)
        {
            parentField = p;
            if (p != null) p.children.Add(this);
        }

        internal virtual void CopyLocalTo(Transform t)
        {
            t.localPositionField = localPositionField;
            t.localRotationField = localRotationField;
            t.localScaleField = localScaleField;
        }

        /// <summary>Hands the hierarchy place and local values over to a replacing transform (Transform to RectTransform).</summary>
        internal void MoveInto(Transform t)
        {
            var p = parentField;
            int index = p == null ? -1 : p.children.IndexOf(this);
            t.parentField = p;
            if (p != null) p.children[index] = t;
            foreach (var c in children) { c.parentField = t; t.children.Add(c); }
            t.localPosition = LocalPos;
            t.localRotationField = localRotationField;
            t.localScaleField = localScaleField;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta = new Vector2(100, 100);
        public Vector2 anchoredPosition;
        float z;

        Vector2 ParentSize(out Vector2 min)
        {
            if (parentField is RectTransform prt) { var r = prt.rect; min = r.min; return r.size; }
            min = Vector2.zero;
            return Vector2.zero;
        }

        Vector2 ReferencePoint()
        {
            var size = ParentSize(out var min);
            return new Vector2(min.x + size.x * Mathf.Lerp(anchorMin.x, anchorMax.x, pivot.x),
                               min.y + size.y * Mathf.Lerp(anchorMin.y, anchorMax.y, pivot.y));
        }

        internal override Vector3 LocalPos
        {
            get { var r = ReferencePoint(); return new Vector3(r.x + anchoredPosition.x, r.y + anchoredPosition.y, z); }
            set { var r = ReferencePoint(); anchoredPosition = new Vector2(value.x - r.x, value.y - r.y); z = value.z; }
        }

        public Vector3 anchoredPosition3D
        {
            get { return new Vector3(anchoredPosition.x, anchoredPosition.y, z); }
            set { anchoredPosition = new Vector2(value.x, value.y); z = value.z; }
        }

        public Rect rect
        {
            get
            {
                var psize = ParentSize(out _);
                var size = new Vector2(sizeDelta.x + psize.x * (anchorMax.x - anchorMin.x), sizeDelta.y + psize.y * (anchorMax.y - anchorMin.y));
                return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
            }
        }

        internal override void CopyLocalTo(Transform t)
        {
            base.CopyLocalTo(t);
            var rt = (RectTransform)t;
            rt.anchorMin = anchorMin; rt.anchorMax = anchorMax; rt.pivot = pivot;
            rt.sizeDelta = sizeDelta; rt.anchoredPosition = anchoredPosition; rt.z = z;
        }
    }
}
