// Stand-in for Unity's Transform, RectTransform and Camera (engine not available here).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>父子层级与本地 位置/旋转/缩放；世界值沿父链计算</summary>
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform _parent;
        internal List<Transform> _children = new List<Transform>();
        private Vector3 _localPosition;
        private Quaternion _localRotation = Quaternion.identity;
        private Vector3 _localScale = new Vector3(1f, 1f, 1f);

        #region 层级
        public Transform parent { get { return _parent; } }
        public int childCount { get { return _children.Count; } }
        public Transform GetChild(int index) { return _children[index]; }
        public IEnumerator GetEnumerator() { return _children.ToArray().GetEnumerator(); }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if ((object)p == _parent)
                return;
            bool was = gameObject.activeInHierarchy;
            Vector3 pos = position;
            Quaternion rot = rotation;
            Vector3 scale = lossyScale;
            siblings.Remove(this);
            _parent = p;
            if (p != null || gameObject._inScene && !_destroyed)
                siblings.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                _localScale = p == null ? scale : Div(scale, p.lossyScale);
            }
            gameObject.Deal2ActiveChanged(was);
        }

        /// <summary>按名字找直接子节点（支持 "a/b" 路径）</summary>
        public Transform Find(string n)
        {
            Transform current = this;
            foreach (string part in n.Split('/'))
                current = current == null ? null : current._children.Find(c => c.name == part);
            return current;
        }

        private List<Transform> siblings { get { return _parent == null ? Loop._roots : _parent._children; } }
        #endregion

        #region 本地值
        public Vector3 localPosition { get { return _localPosition; } set { _localPosition = value; } }
        public Quaternion localRotation { get { return _localRotation; } set { _localRotation = value; } }
        public Vector3 localScale { get { return _localScale; } set { _localScale = value; } }
        public Vector3 localEulerAngles { get { return _localRotation.eulerAngles; } set { _localRotation = Quaternion.Euler(value.x, value.y, value.z); } }
        #endregion

        #region 世界值
        public Vector3 position
        {
            get { return _parent == null ? _localPosition : _parent.TransformPoint(_localPosition); }
            set { _localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return _parent == null ? _localRotation : _parent.rotation * _localRotation; }
            set { _localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value.x, value.y, value.z); } }
        public Vector3 lossyScale { get { return _parent == null ? _localScale : Mul(_parent.lossyScale, _localScale); } }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 inParent = _localPosition + _localRotation * Mul(_localScale, p);
            return _parent == null ? inParent : _parent.TransformPoint(inParent);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 inParent = _parent == null ? p : _parent.InverseTransformPoint(p);
            return Div(Quaternion.Inverse(_localRotation) * (inParent - _localPosition), _localScale);
        }

        private static Vector3 Mul(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
        private static Vector3 Div(Vector3 a, Vector3 b) { return new Vector3(a.x / b.x, a.y / b.y, a.z / b.z); }
        #endregion
    }

    /// <summary>UI 节点：anchoredPosition 即 localPosition 的 xy</summary>
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;

        /// <summary>
        /// Here anchoredPosition is just the x and y of localPosition, and sizeDelta changes
        /// nothing. In Unity both are measured against the anchors and pivot, which this stub does
        /// not have.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }
    }

    /// <summary>正交相机：屏幕点与世界点按 Screen 尺寸、orthographicSize 和相机位置换算</summary>
    public class Camera : Behaviour
    {
        public bool orthographic;
        public float orthographicSize = 5f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public Color backgroundColor;
        public int cullingMask = -1;

        /// <summary>
        /// Both conversions always use orthographic math, whatever the orthographic flag says, and
        /// assume the camera fills the whole screen. Unity projects with perspective when
        /// orthographic is false.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float unit = orthographicSize * 2f / Screen.height;
            Vector3 local = new Vector3((p.x - Screen.width / 2f) * unit, (p.y - Screen.height / 2f) * unit, p.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float pixels = Screen.height / (orthographicSize * 2f);
            return new Vector3(local.x * pixels + Screen.width / 2f, local.y * pixels + Screen.height / 2f, local.z);
        }
    }
}
