// Stands in for the Unity engine: GameObject, Transform and RectTransform (hierarchy, activation,
// components).
using System;
using System.Collections.Generic;
using UnityStandIn;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool selfActive = true;
        internal bool assetRoot;
        internal bool dontDestroy;
        Transform tr;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            SetTransform(new Transform());
            Engine.Register(this);
        }

        public Transform transform
        {
            get { return tr; }
        }

        internal bool IsAsset
        {
            get { return tr.Root().gameObject.assetRoot; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return selfActive; }
        }

        public bool activeInHierarchy
        {
            get { return selfActive && (tr.parent == null || tr.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (selfActive != value)
            {
                selfActive = value;
                RefreshTree();
            }
        }

        internal void RefreshTree()
        {
            foreach (Component c in components.ToArray())
            {
                c.Refresh();
            }
            for (int i = 0; i < tr.childCount; i++)
            {
                tr.GetChild(i).gameObject.RefreshTree();
            }
        }

        internal void SetTransform(Transform t)
        {
            t.go = this;
            if (tr == null)
            {
                components.Insert(0, t);
            }
            else
            {
                t.CopyFrom(tr);
                components[components.IndexOf(tr)] = t;
                tr.destroyed = true;
            }
            tr = t;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        internal Component AddComponent(Type type)
        {
            bool rect = type == typeof(RectTransform) || type == typeof(UI.Text) || type == typeof(UI.Image) || type == typeof(UI.Button);
            if (rect && !(tr is RectTransform))
            {
                SetTransform(new RectTransform());
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                return tr;
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            c.Refresh();
            return c;
        }

        internal void Attach(Component c)
        {
            c.go = this;
            components.Add(c);
            if (c is MonoBehaviour mb)
            {
                Engine.RegisterBehaviour(mb);
            }
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T t && !c.destroyed)
                {
                    return t;
                }
            }
            return default(T);
        }

        public T GetComponentInChildren<T>()
        {
            T[] all = GetComponentsInChildren<T>(false);
            return all.Length > 0 ? all[0] : default(T);
        }

        // Depth first, this object included; inactive children only when asked.
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            Collect(found, includeInactive);
            return found.ToArray();
        }

        void Collect<T>(List<T> found, bool includeInactive)
        {
            foreach (Component c in components)
            {
                if (c is T t && !c.destroyed)
                {
                    found.Add(t);
                }
            }
            for (int i = 0; i < tr.childCount; i++)
            {
                GameObject child = tr.GetChild(i).gameObject;
                if (includeInactive || child.selfActive)
                {
                    child.Collect(found, includeInactive);
                }
            }
        }

        // Active scene objects only, as in Unity.
        public static GameObject Find(string name)
        {
            // A name is matched whole here, so a name holding '/' is never read as a path through
            // the hierarchy as Unity reads it.
            foreach (GameObject go in Engine.Objects)
            {
                if (go.name == name && go.activeInHierarchy)
                {
                    return go;
                }
            }
            return null;
        }
    }

    public class Transform : Component
    {
        Vector3 pos = Vector3.zero;
        Quaternion rot = Quaternion.identity;
        Vector3 scale = Vector3.one;
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        internal virtual void CopyFrom(Transform other)
        {
            pos = other.pos;
            rot = other.rot;
            scale = other.scale;
            parentTransform = other.parentTransform;
            if (parentTransform != null)
            {
                parentTransform.children[parentTransform.children.IndexOf(other)] = this;
            }
            children.AddRange(other.children);
            foreach (Transform c in children)
            {
                c.parentTransform = this;
            }
            other.children.Clear();
            other.parentTransform = null;
        }

        public Vector3 localPosition
        {
            get { return pos; }
            set { pos = value; }
        }

        public Quaternion localRotation
        {
            get { return rot; }
            set { rot = value; }
        }

        public Vector3 localScale
        {
            get { return scale; }
            set { scale = value; }
        }

        internal Vector3 lossyScale
        {
            get { return parentTransform == null ? scale : Vector3.Scale(parentTransform.lossyScale, scale); }
        }

        public Vector3 position
        {
            get { return parentTransform == null ? pos : parentTransform.LocalToWorld(pos); }
            set { pos = parentTransform == null ? value : parentTransform.WorldToLocal(value); }
        }

        public Quaternion rotation
        {
            get { return parentTransform == null ? rot : parentTransform.rotation * rot; }
            set { rot = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        Vector3 LocalToWorld(Vector3 p)
        {
            Vector3 inParent = pos + rot * Vector3.Scale(scale, p);
            return parentTransform == null ? inParent : parentTransform.LocalToWorld(inParent);
        }

        Vector3 WorldToLocal(Vector3 p)
        {
            Vector3 inParent = parentTransform == null ? p : parentTransform.WorldToLocal(p);
            Vector3 v = Quaternion.Inverse(rot) * (inParent - pos);
            return new Vector3(Div(v.x, scale.x), Div(v.y, scale.y), Div(v.z, scale.z));
        }

        static float Div(float a, float b)
        {
            return b == 0f ? 0f : a / b;
        }

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            rot = rot * Quaternion.Euler(xAngle, yAngle, zAngle);
        }

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value, true); }
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (newParent == parentTransform)
            {
                return;
            }
            Vector3 worldPos = position;
            Quaternion worldRot = rotation;
            Vector3 worldScale = lossyScale;
            if (parentTransform != null)
            {
                parentTransform.children.Remove(this);
            }
            parentTransform = newParent;
            if (newParent != null)
            {
                newParent.children.Add(this);
            }
            if (worldPositionStays)
            {
                position = worldPos;
                rotation = worldRot;
                Vector3 ps = newParent == null ? Vector3.one : newParent.lossyScale;
                scale = new Vector3(Div(worldScale.x, ps.x), Div(worldScale.y, ps.y), Div(worldScale.z, ps.z));
            }
            gameObject.RefreshTree();
        }

        internal Transform Root()
        {
            return parentTransform == null ? this : parentTransform.Root();
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            // An index out of range throws ArgumentOutOfRangeException from the list here, unlike
            // Unity, which throws UnityException.
            return children[index];
        }
    }

    public sealed class RectTransform : Transform
    {
        Vector2 size;

        // The anchors are taken as centred, so the anchored position is the local position.
        public Vector2 anchoredPosition
        {
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public Vector2 sizeDelta
        {
            get { return size; }
            set { size = value; }
        }

        public Rect rect
        {
            // The pivot is taken as centred and sizeDelta as the full size, which in Unity holds
            // only when the anchors meet.
            get { return new Rect(-size.x / 2f, -size.y / 2f, size.x, size.y); }
        }

        internal override void CopyFrom(Transform other)
        {
            base.CopyFrom(other);
            if (other is RectTransform r)
            {
                size = r.size;
            }
        }
    }
}
