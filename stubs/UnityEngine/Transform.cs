// Stand-in for UnityEngine.Transform (Unity engine): parent, children and plain position, rotation and scale values.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        private Transform m_Parent;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }

        public Quaternion localRotation { get; set; } = Quaternion.identity;

        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent
        {
            get { return m_Parent; }
            set { SetParent(value, true); }
        }

        public Transform root => m_Parent == null ? this : m_Parent.root;

        public int childCount => children.Count;

        /// <summary>
        /// Position adds only the parent's position and ignores its rotation and scale, which Unity
        /// applies.
        /// </summary>
        public Vector3 position
        {
            get { return m_Parent == null ? localPosition : m_Parent.position + localPosition; }
            set { localPosition = m_Parent == null ? value : value - m_Parent.position; }
        }

        public Quaternion rotation
        {
            get { return m_Parent == null ? localRotation : m_Parent.rotation * localRotation; }
            // The given world rotation is stored as the local one, unlike Unity, which first
            // removes the parent's rotation.
            set { localRotation = value; }
        }

        public Vector3 lossyScale
        {
            get
            {
                Vector3 s = localScale;
                Vector3 p = m_Parent == null ? Vector3.one : m_Parent.lossyScale;
                return new Vector3(s.x * p.x, s.y * p.y, s.z * p.z);
            }
        }

        public Vector3 forward => rotation * Vector3.forward;

        public void SetParent(Transform parent) => SetParent(parent, true);

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent == m_Parent || m_GameObject == null)
            {
                return;
            }
            GameObject go = m_GameObject;
            bool was = go.Live;
            Vector3 world = position;
            m_Parent?.children.Remove(this);
            m_Parent = parent;
            parent?.children.Add(this);
            // Only position is kept; Unity's worldPositionStays also keeps rotation and scale.
            if (worldPositionStays)
            {
                position = world;
            }
            go.asset = parent != null ? parent.gameObject.asset : go.asset;
            Engine.LiveChanged(go, was);
        }

        public Transform GetChild(int index) => children[index];

        public int GetSiblingIndex() => m_Parent == null ? 0 : m_Parent.children.IndexOf(this);

        public bool IsChildOf(Transform parent)
        {
            for (Transform t = this; t != null; t = t.m_Parent)
            {
                if (t == parent)
                {
                    return true;
                }
            }
            return false;
        }

        public IEnumerator GetEnumerator() => new List<Transform>(children).GetEnumerator();

        internal virtual void CopyFrom(Transform other)
        {
            localPosition = other.localPosition;
            localRotation = other.localRotation;
            localScale = other.localScale;
        }
    }
}
