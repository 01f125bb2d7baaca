// Stand-in for the Unity engine's object model (Object, GameObject, Component, MonoBehaviour, Transform):
// plain C# objects in one scene, prefabs as templates outside it, Instantiate as a copy of a template's parts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        private string _name;

        public virtual string name
        {
            get { return _name; }
            set { _name = value; }
        }

        private static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b))
            {
                return IsNull(a) && IsNull(b);
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static Object Instantiate(Object original)
        {
            return Prefabs.Copy(original, null);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Prefabs.Copy(original, new Tuple<Vector3, Quaternion>(position, rotation));
        }

        public static void Destroy(Object obj)
        {
            // The object goes at once in this stub. Unity defers Destroy until the end of the
            // current frame, so there the object still tests as live until then.
            DestroyImmediate(obj);
        }

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false)
        {
            // allowDestroyingAssets is ignored, so a template outside the scene is released like
            // any other object. Unity refuses to destroy assets unless that flag is true.
            if (!IsNull(obj))
            {
                obj.Release();
            }
        }

        internal virtual void Release()
        {
            destroyed = true;
        }

        public static Object FindObjectOfType(Type type)
        {
            Object[] found = FindObjectsOfType(type);
            return found.Length > 0 ? found[0] : null;
        }

        // an array of that element type, as Unity gives
        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in Player.Live())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                // Only components are matched, so asking for typeof(GameObject) finds nothing
                // here, while Unity returns the active GameObjects.
                foreach (Component c in go.components)
                {
                    if (type.IsInstanceOfType(c))
                    {
                        found.Add(c);
                    }
                }
            }
            Array result = Array.CreateInstance(type, found.Count);
            for (int i = 0; i < found.Count; i++)
            {
                result.SetValue(found[i], i);
            }
            return (Object[])result;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? ((Component)target).gameObject;
            go.transform.root.gameObject.kept = true;
        }

        public override bool Equals(object other) { return ReferenceEquals(this, other); }
        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool isPrefab;
        internal bool kept;
        private bool _active = true;

        public int layer;
        public string tag = "Untagged";

        public GameObject(string pName)
        {
            name = pName;
            transform = new Transform();
            Attach(transform);
            Player.objects.Add(this);
        }

        public Transform transform { get; private set; }

        public Renderer renderer { get { return GetComponent<Renderer>(); } }

        internal bool activeSelf
        {
            get { return _active; }
        }

        public bool activeInHierarchy
        {
            get { return _active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        // templates (prefabs) are outside the scene: never found, started or updated
        internal bool inScene
        {
            get { return !destroyed && !transform.root.gameObject.isPrefab; }
        }

        public void SetActive(bool value)
        {
            // Only the flag and the coroutines change here. Unity also sends OnDisable or OnEnable
            // to the enabled scripts of the object and of its children.
            _active = value;
            if (!value)
            {
                Player.StopCoroutines(this);
            }
        }

        internal void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (inScene)
            {
                Player.Call(c, "Awake");
            }
            return c;
        }

        public T GetComponent<T>() where T : Component
        {
            return GetComponent(typeof(T)) as T;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        internal void CollectInChildren(Type type, List<Component> found)
        {
            if (!activeInHierarchy)
            {
                return;
            }
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c))
                {
                    found.Add(c);
                }
            }
            foreach (Transform child in transform)
            {
                child.gameObject.CollectInChildren(type, found);
            }
        }

        // calls the method by name on each script of the object, private ones too
        public void SendMessage(string methodName, object value)
        {
            foreach (Component c in components.ToArray())
            {
                Player.Call(c, methodName, value);
            }
        }

        internal override void Release()
        {
            foreach (Transform child in transform)
            {
                child.gameObject.Release();
            }
            if (inScene)
            {
                foreach (Component c in components.ToArray())
                {
                    Player.Call(c, "OnDestroy");
                }
            }
            foreach (Component c in components)
            {
                c.destroyed = true;
            }
            if (transform.parent != null)
            {
                transform.parent.children.Remove(transform);
            }
            Player.StopCoroutines(this);
            Player.objects.Remove(this);
            base.Release();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform { get { return gameObject.transform; } }

        public Renderer renderer { get { return gameObject.renderer; } }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return gameObject.GetComponent(type);
        }

        public Component[] GetComponentsInChildren(Type type)
        {
            List<Component> found = new List<Component>();
            gameObject.CollectInChildren(type, found);
            return found.ToArray();
        }

        internal override void Release()
        {
            if (gameObject.inScene)
            {
                Player.Call(this, "OnDestroy");
            }
            gameObject.components.Remove(this);
            Player.StopCoroutines(this);
            base.Release();
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Player.StartCoroutine(this, routine);
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform _parent;

        public Vector3 localPosition = Vector3.zero;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        internal Transform root
        {
            get { return _parent == null ? this : _parent.root; }
        }

        // keeps the world position, rotation and scale, as Unity does
        public Transform parent
        {
            get { return _parent; }
            set
            {
                Vector3 lPosition = position;
                Quaternion lRotation = rotation;
                Vector3 lScale = lossyScale;
                if (_parent != null)
                {
                    _parent.children.Remove(this);
                }
                _parent = value;
                if (_parent != null)
                {
                    _parent.children.Add(this);
                }
                position = lPosition;
                rotation = lRotation;
                Vector3 parentScale = _parent == null ? Vector3.one : _parent.lossyScale;
                localScale = new Vector3(lScale.x / parentScale.x, lScale.y / parentScale.y, lScale.z / parentScale.z);
            }
        }

        internal Vector3 lossyScale
        {
            get { return _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale); }
        }

        public Vector3 position
        {
            get { return _parent == null ? localPosition : _parent.TransformPoint(localPosition); }
            set { localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return _parent == null ? localRotation : _parent.rotation * localRotation; }
            set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
        }

        internal Vector3 TransformPoint(Vector3 point)
        {
            Vector3 p = localRotation * Vector3.Scale(localScale, point) + localPosition;
            return _parent == null ? p : _parent.TransformPoint(p);
        }

        internal Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 p = (_parent == null ? point : _parent.InverseTransformPoint(point)) - localPosition;
            p = Quaternion.Inverse(localRotation) * p;
            return new Vector3(p.x / localScale.x, p.y / localScale.y, p.z / localScale.z);
        }

        public Vector3 TransformDirection(Vector3 direction)
        {
            return rotation * direction;
        }

        public void Rotate(Vector3 eulerAngles)
        {
            localRotation = localRotation * Quaternion.Euler(eulerAngles);
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        public void Translate(Vector3 translation)
        {
            position = position + TransformDirection(translation);
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToArray().GetEnumerator();
        }
    }

    // Instantiate: a live copy of a template's object tree, each component a new instance with its public fields
    // copied, and references to parts of the original pointed at the copy's own parts
    internal static class Prefabs
    {
        internal static Object Copy(Object original, Tuple<Vector3, Quaternion> placement)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(source, null, map);
            copy.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component && !(pair.Key is Transform))
                {
                    CopyFields(pair.Key, pair.Value, map);
                }
            }
            if (placement != null)
            {
                copy.transform.position = placement.Item1;
                copy.transform.rotation = placement.Item2;
            }
            foreach (Object part in new List<Object>(map.Values))
            {
                if (part is MonoBehaviour)
                {
                    Player.Call((Component)part, "Awake");
                }
            }
            return map[original];
        }

        private static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(source.name);
            go.layer = source.layer;
            go.tag = source.tag;
            go.SetActive(source.activeSelf);
            go.transform.parent = parent;
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (Component c in source.components)
            {
                if (!(c is Transform))
                {
                    Component part = (Component)Activator.CreateInstance(c.GetType(), true);
                    go.Attach(part);
                    map[c] = part;
                }
            }
            foreach (Transform child in source.transform)
            {
                CopyTree(child.gameObject, go.transform, map);
            }
            return go;
        }

        private static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            // Every public instance field is copied, whatever its type or attributes. Unity copies
            // only serialized fields, so it also takes private fields marked SerializeField and
            // leaves out public fields marked NonSerialized or of types it cannot serialize.
            foreach (FieldInfo field in from.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                object value = field.GetValue(from);
                if (value is Object part && map.ContainsKey(part))
                {
                    value = map[part];
                }
                else if (value is Object[] parts)
                {
                    Array copies = Array.CreateInstance(parts.GetType().GetElementType(), parts.Length);
                    for (int i = 0; i < parts.Length; i++)
                    {
                        copies.SetValue(parts[i] != null && map.ContainsKey(parts[i]) ? map[parts[i]] : parts[i], i);
                    }
                    value = copies;
                }
                field.SetValue(to, value);
            }
        }
    }
}
