// Stand-in for Unity's Object, GameObject, Component, Behaviour and MonoBehaviour (engine not available here).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>引擎对象基类：销毁后与 null 相等</summary>
    public class Object
    {
        [NonSerialized] internal bool _destroyed;
        private string _name = string.Empty;

        public virtual string name { get { return _name; } set { _name = value; } }

        #region 比较
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a._destroyed;
            bool bNull = (object)b == null || b._destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        /// <summary>
        /// Equals compares references only, so a destroyed object does not equal null here, whereas
        /// Unity's Object.Equals treats a destroyed object as equal to null, just as == does.
        /// </summary>
        public override bool Equals(object other) { return ReferenceEquals(this, other); }
        public override int GetHashCode() { return base.GetHashCode(); }
        #endregion

        #region 销毁
        /// <summary>帧末销毁</summary>
        public static void Destroy(Object obj)
        {
            if ((object)obj != null)
                Loop._pending.Add(obj);
        }

        public static void DestroyObject(Object obj) { Destroy(obj); }
        internal virtual void Deal2Destroy() { _destroyed = true; }
        #endregion

        #region 实例化
        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, false); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone(original, parent, false); }
        public static T Instantiate<T>(T original, Transform parent, bool worldSpace) where T : Object { return (T)Clone(original, parent, worldSpace); }

        /// <summary>复制整棵树（名字不加 "(Clone)"），复制完成后再 Awake/OnEnable</summary>
        private static Object Clone(Object original, Transform parent, bool worldSpace)
        {
            GameObject src = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = CloneNode(src, null, map);
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component)
                    CopyFields(pair.Key, pair.Value, map);
            }
            copy.transform.SetParent(parent, false);
            if (worldSpace)
            {
                copy.transform.position = src.transform.position;
                copy.transform.rotation = src.transform.rotation;
            }
            copy.SetActive(src.activeSelf);
            return map[original];
        }

        private static GameObject CloneNode(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(src.name, src.transform is RectTransform ? typeof(RectTransform) : null);
            go._activeSelf = parent != null && src.activeSelf;
            go.layer = src.layer;
            go.transform.SetParent(parent, false);
            map[src] = go;
            map[src.transform] = go.transform;
            for (int i = 1; i < src._components.Count; i++)
                map[src._components[i]] = go.AddComponent(src._components[i].GetType());
            foreach (Transform child in src.transform)
                CloneNode(child.gameObject, go.transform, map);
            return go;
        }

        /// <summary>复制值类型、字符串和引擎对象字段（树内引用指向副本）；其他引用保持构造时的值，[NonSerialized] 不复制</summary>
        private static void CopyFields(Object src, Object dst, Dictionary<Object, Object> map)
        {
            for (Type t = src.GetType(); t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Private fields without SerializeField are copied here as well, while Unity's
                    // Instantiate copies only public or [SerializeField] fields; readonly and
                    // [NonSerialized] fields are skipped in both.
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly)
                        continue;
                    object value = f.GetValue(src);
                    Object mapped;
                    if (value is Object && map.TryGetValue((Object)value, out mapped))
                        value = mapped;
                    if (f.FieldType.IsValueType || f.FieldType == typeof(string) || typeof(Object).IsAssignableFrom(f.FieldType))
                        f.SetValue(dst, value);
                }
            }
        }
        #endregion
    }

    /// <summary>游戏物体：组件列表第一个总是 Transform</summary>
    public sealed class GameObject : Object
    {
        [NonSerialized] internal List<Component> _components = new List<Component>();
        [NonSerialized] internal bool _activeSelf = true;
        /// <summary>在场景中（false 为 Resources 读出的资源树：不收消息，不参与物理）</summary>
        [NonSerialized] internal bool _inScene = !Loop._loadingAsset;
        private readonly Transform _transform;

        public int layer;

        /// <summary>components 含 typeof(RectTransform) 时 transform 为 RectTransform</summary>
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            components = components ?? new Type[0];
            _transform = Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
            _transform._gameObject = this;
            _components.Add(_transform);
            if (_inScene)
                Loop._roots.Add(_transform);
            foreach (Type type in components)
            {
                if (type != null && !typeof(Transform).IsAssignableFrom(type))
                    AddComponent(type);
            }
        }

        public Transform transform { get { return _transform; } }
        public bool activeSelf { get { return _activeSelf; } }
        public bool activeInHierarchy { get { return _inScene && _activeSelf && (_transform.parent == null || _transform.parent.gameObject.activeInHierarchy); } }

        #region 激活
        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            _activeSelf = value;
            Deal2ActiveChanged(was);
        }

        /// <summary>层级激活状态改变时：Awake/OnEnable 或 OnDisable</summary>
        internal void Deal2ActiveChanged(bool was)
        {
            bool now = activeInHierarchy;
            if (was == now)
                return;
            foreach (Component c in _components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && now)
                    mb.Deal2Awake();
                else if (mb != null && mb.enabled && mb._awoken)
                    mb.SendUnityMessage("OnDisable", null);
            }
            foreach (Transform child in _transform)
            {
                if (child.gameObject._activeSelf)
                    child.gameObject.Deal2ActiveChanged(was);
            }
        }
        #endregion

        #region 组件
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type componentType)
        {
            Component c = (Component)Activator.CreateInstance(componentType);
            c._gameObject = this;
            _components.Add(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && _inScene)
            {
                Loop._behaviours.Add(mb);
                if (activeInHierarchy)
                    mb.Deal2Awake();
            }
            return c;
        }

        public T GetComponent<T>()
        {
            T[] all = GetComponents<T>();
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponents<T>()
        {
            List<T> result = new List<T>();
            foreach (Component c in _components)
            {
                if (c is T)
                    result.Add((T)(object)c);
            }
            return result.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        /// <summary>深度优先（含自己）；不含隐藏节点时跳过 activeSelf 为 false 的子树</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> result = new List<T>();
            Deal2Collect(this, includeInactive, result);
            return result.ToArray();
        }

        private static void Deal2Collect<T>(GameObject go, bool includeInactive, List<T> result)
        {
            if (!includeInactive && !go._activeSelf)
                return;
            result.AddRange(go.GetComponents<T>());
            foreach (Transform child in go._transform)
                Deal2Collect(child.gameObject, includeInactive, result);
        }
        #endregion

        #region 消息
        /// <summary>调用每个启用的 MonoBehaviour 上同名方法（任意可见性，0 或 1 个参数）</summary>
        public void SendMessage(string methodName, object value = null)
        {
            // A behaviour with no matching method is passed over silently here; Unity's
            // SendMessage, with its default RequireReceiver option, logs an error when no
            // component receives the message.
            foreach (Component c in _components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && mb.enabled && !mb._destroyed)
                    mb.SendUnityMessage(methodName, value);
            }
        }
        #endregion

        internal override void Deal2Destroy()
        {
            if (_destroyed)
                return;
            bool was = activeInHierarchy;
            _activeSelf = false;
            Deal2ActiveChanged(was);
            foreach (Transform child in _transform)
                child.gameObject.Deal2Destroy();
            for (int i = _components.Count - 1; i >= 1; i--)
                _components[i].Deal2Destroy();
            _transform.SetParent(null, false);
            Loop._roots.Remove(_transform);
            _transform._destroyed = true;
            base.Deal2Destroy();
        }
    }

    /// <summary>组件基类：名字、查找都转到所在物体</summary>
    public class Component : Object
    {
        [NonSerialized] internal GameObject _gameObject;

        public GameObject gameObject { get { return _gameObject; } }
        public Transform transform { get { return _gameObject.transform; } }
        public override string name { get { return _gameObject.name; } set { _gameObject.name = value; } }
        public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return _gameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return _gameObject.GetComponentsInChildren<T>(includeInactive); }

        internal override void Deal2Destroy()
        {
            // Destroying a Transform is silently ignored here, whereas Unity refuses it and logs
            // an error telling the caller to destroy the GameObject instead.
            if (_destroyed || this is Transform)
                return;
            _gameObject._components.Remove(this);
            base.Deal2Destroy();
        }
    }

    /// <summary>可启用/禁用的组件</summary>
    public class Behaviour : Component
    {
        private bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                MonoBehaviour mb = this as MonoBehaviour;
                bool changed = _enabled != value;
                _enabled = value;
                if (changed && mb != null && mb._awoken && _gameObject.activeInHierarchy)
                    mb.SendUnityMessage(value ? "OnEnable" : "OnDisable", null);
            }
        }

        public bool isActiveAndEnabled { get { return _enabled && _gameObject.activeInHierarchy; } }
    }

    /// <summary>脚本基类：Unity 消息按名字反射调用（任意可见性）</summary>
    public class MonoBehaviour : Behaviour
    {
        private static readonly Dictionary<(Type, string), MethodInfo> _methodCache = new Dictionary<(Type, string), MethodInfo>();
        [NonSerialized] internal bool _awoken;
        [NonSerialized] internal bool _started;

        internal void Deal2Awake()
        {
            if (!_awoken)
            {
                _awoken = true;
                SendUnityMessage("Awake", null);
            }
            if (enabled && !_destroyed && _gameObject.activeInHierarchy)
                SendUnityMessage("OnEnable", null);
        }

        internal void SendUnityMessage(string methodName, object value)
        {
            MethodInfo method;
            if (!_methodCache.TryGetValue((GetType(), methodName), out method))
            {
                for (Type t = GetType(); method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = Array.Find(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly),
                        m => m.Name == methodName && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition);
                }
                _methodCache[(GetType(), methodName)] = method;
            }
            if (method == null)
                return;
            ParameterInfo[] ps = method.GetParameters();
            if (ps.Length == 1 && value != null && !ps[0].ParameterType.IsInstanceOfType(value))
                return;
            Loop.Guard(() => method.Invoke(this, ps.Length == 0 ? null : new object[] { value }));
        }

        internal override void Deal2Destroy()
        {
            if (_destroyed)
                return;
            if (_awoken && enabled && _gameObject.activeInHierarchy)
                SendUnityMessage("OnDisable", null);
            if (_awoken)
                SendUnityMessage("OnDestroy", null);
            Loop._behaviours.Remove(this);
            base.Deal2Destroy();
        }
    }
}
