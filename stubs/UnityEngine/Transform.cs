// Stand-in for the Unity engine: Transform and RectTransform (hierarchy, positions as plain stored values).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    // World position = parent's world position + localPosition (no rotation or scale in the arithmetic).
    public class Transform : Component, IEnumerable
    {
        internal Transform p;
        internal List<Transform> kids = new List<Transform>();
        public Vector3 localPosition, localScale = Vector3.one;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 position
        {
            get => p == null ? localPosition : p.position + localPosition;
            set => localPosition = p == null ? value : value - p.position;
        }
        /// <summary>
        /// The world rotation here is just the local one, with no parent rotation composed in as
        /// Unity does.
        /// </summary>
        public Quaternion rotation { get => localRotation; set => localRotation = value; }
        public Vector3 eulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
        public Transform parent { get => p; set => SetParent(value); }
        public void SetParent(Transform parent, bool worldPositionStays = true)
        {
            var w = position;
            Engine.Change(go, () => Link(parent));
            if (worldPositionStays) position = w;
        }
        internal void Link(Transform parent)
        {
            p?.kids.Remove(this);
            p = parent;
            p?.kids.Add(this);
        }
        public int childCount => kids.Count;
        public Transform GetChild(int i) => kids[i];
        public Transform Find(string path)
        {
            var t = this;
            foreach (var n in path.Split('/')) if ((t = t.kids.Find(k => k.name == n)) == null) return null;
            return t;
        }
        public IEnumerator GetEnumerator() => kids.ToArray().GetEnumerator();
        public void SetAsFirstSibling() { if (p != null) { p.kids.Remove(this); p.kids.Insert(0, this); } }
        public void SetAsLastSibling() { if (p != null) { p.kids.Remove(this); p.kids.Add(this); } }
        /// <summary>
        /// Ignores rotation and scale, unlike Unity, which inverts the full transform.
        /// </summary>
        public Vector3 InverseTransformPoint(Vector3 point) => point - position;
        internal virtual void CopyFrom(Transform t) { localPosition = t.localPosition; localScale = t.localScale; localRotation = t.localRotation; }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta, pivot = new Vector2(0.5f, 0.5f);
        public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
        /// <summary>
        /// The size here is sizeDelta alone; in Unity it also includes the span between the
        /// anchors.
        /// </summary>
        public Rect rect => new Rect(-sizeDelta.x * pivot.x, -sizeDelta.y * pivot.y, sizeDelta.x, sizeDelta.y);
        internal override void CopyFrom(Transform t)
        {
            base.CopyFrom(t);
            if (t is RectTransform r) { sizeDelta = r.sizeDelta; pivot = r.pivot; }
        }
    }
}
