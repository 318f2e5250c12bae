// Stands in for the Unity engine: UnityEngine.Object, Component, Behaviour, MonoBehaviour,
// the inspector attributes and the yield instructions.
using System;
using System.Collections;
using UnityStandIn;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        internal readonly int id = Engine.NextId();
        string objectName = "";

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        internal static bool Alive(Object o)
        {
            return !ReferenceEquals(o, null) && !o.destroyed;
        }

        // A destroyed object equals null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !Alive(a);
            bool bNull = !Alive(b);
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return Alive(o);
        }

        public override bool Equals(object other)
        {
            return other == null ? !Alive(this) : other is Object o && this == o;
        }

        public override int GetHashCode()
        {
            return id;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Cloner.Instantiate(original, null, null, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return Cloner.Instantiate(original, position, rotation, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return Cloner.Instantiate(original, null, null, parent);
        }

        // Destruction happens at the end of the frame, as in Unity.
        public static void Destroy(Object obj)
        {
            Engine.QueueDestroy(obj);
        }

        public static void DestroyObject(Object obj)
        {
            Destroy(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
            {
                go.transform.Root().gameObject.dontDestroy = true;
            }
        }
    }

    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject
        {
            get { return go; }
        }

        public Transform transform
        {
            get { return go == null ? null : go.transform; }
        }

        public override string name
        {
            get { return go == null ? base.name : go.name; }
            set { if (go == null) base.name = value; else go.name = value; }
        }

        public T GetComponent<T>()
        {
            return go.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return go.GetComponentInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return go.GetComponentsInChildren<T>(includeInactive);
        }

        // Called whenever the component's enabled or active state may have changed.
        internal virtual void Refresh()
        {
        }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;

        internal void SetEnabledQuietly(bool value)
        {
            isEnabled = value;
        }

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled != value)
                {
                    isEnabled = value;
                    Refresh();
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;
        internal bool onEnabled;
        internal bool deferred;

        internal bool Live
        {
            get { return !destroyed && go != null && !go.destroyed && go.activeInHierarchy && !go.IsAsset; }
        }

        internal override void Refresh()
        {
            if (destroyed || go == null)
            {
                return;
            }
            bool live = Live;
            if (live && (!awoken || (enabled && !onEnabled)))
            {
                if (Engine.Deferring)
                {
                    Engine.Defer(this);
                    return;
                }
                if (!awoken)
                {
                    awoken = true;
                    Engine.Send(this, "Awake");
                }
                if (enabled && !onEnabled && Live)
                {
                    onEnabled = true;
                    Engine.Send(this, "OnEnable");
                }
            }
            else if ((!live || !enabled) && onEnabled)
            {
                onEnabled = false;
                Engine.Send(this, "OnDisable");
            }
            if (!live)
            {
                Engine.StopCoroutines(this);
            }
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Engine.StartCoroutine(this, routine);
        }

        public void Invoke(string methodName, float time)
        {
            Engine.AddInvoke(this, methodName, time, -1f);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Engine.AddInvoke(this, methodName, time, repeatRate);
        }

        public void CancelInvoke(string methodName)
        {
            Engine.CancelInvoke(this, methodName);
        }

        public bool IsInvoking(string methodName)
        {
            return Engine.IsInvoking(this, methodName);
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal readonly System.Collections.Generic.Stack<IEnumerator> stack = new System.Collections.Generic.Stack<IEnumerator>();
        internal Func<bool> waitFor;
        internal bool done;
    }
}
