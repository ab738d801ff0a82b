// Stand-in for Unity's player loop and input host (engine not available here): runs frames at 60 a second of
// game time with physics at the fixed step, feeds pointer and key input, and lists the texts on screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    /// <summary>场景登记：根节点、脚本、待销毁对象、时间</summary>
    internal static class Loop
    {
        internal static readonly List<Transform> _roots = new List<Transform>();
        internal static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
        internal static readonly List<Object> _pending = new List<Object>();
        internal static bool _loadingAsset;
        internal static double _time;
        internal static double _fixedAccumulator;

        /// <summary>场景中所有激活物体，深度优先</summary>
        internal static List<GameObject> AllActive()
        {
            return _roots.ToArray().SelectMany(r => r.GetComponentsInChildren<Transform>()).Select(t => t.gameObject).ToList();
        }

        /// <summary>同 Unity：脚本异常打印到标准错误，循环继续</summary>
        internal static void Guard(Action action)
        {
            // Unity reports a script exception in its own log. Here it goes to standard error and
            // is also kept in Host.lastError, with the inner exception of a reflection call
            // unwrapped.
            try
            {
                action();
            }
            catch (Exception e)
            {
                Host.lastError = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
                Console.Error.WriteLine(Host.lastError);
            }
        }
    }

    /// <summary>宿主：Unity 播放器的那一份工作（帧循环、输入、show 列表）</summary>
    public static class Host
    {
        public const float FRAME_TIME = 1f / 60f;
        /// <summary>最近一个被吞下的脚本异常</summary>
        public static Exception lastError;
        private static GameObject _pressed;
        private static GameObject _hover;

        #region 启动与帧
        /// <summary>清空场景，重置时间、输入、屏幕(1080x1920)、平台(Android)和存档目录</summary>
        public static void Boot(string persistentDataPath)
        {
            foreach (Transform root in Loop._roots.ToArray())
                root.gameObject.Deal2Destroy();
            Loop._behaviours.Clear();
            Loop._pending.Clear();
            Loop._time = Loop._fixedAccumulator = 0;
            Time.frameCount = 0;
            Time.timeScale = 1f;
            Input.Deal2EndFrame();
            _pressed = _hover = null;
            lastError = null;
            Resources._cache.Clear();
            // Screen size and platform are fixed values here, not read from the device as in
            // Unity.
            Screen.width = 1080;
            Screen.height = 1920;
            Application.platform = RuntimePlatform.Android;
            Directory.CreateDirectory(persistentDataPath);
            Application.persistentDataPath = persistentDataPath;
        }

        public static GameObject StartEntry(Type behaviourType)
        {
            GameObject go = new GameObject("Entry");
            go.AddComponent(behaviourType);
            return go;
        }

        /// <summary>一帧：Start，到期的 FixedUpdate + 物理，再 Start、Update、LateUpdate、OnGUI，帧末销毁</summary>
        public static void Frame()
        {
            Time.frameCount++;
            // Each frame advances game time by exactly 1/60 s times timeScale, however long the
            // frame really took, whereas Unity measures deltaTime from real elapsed time. At
            // timeScale 0 nothing is added to the fixed-step accumulator.
            float dt = FRAME_TIME * Time.timeScale;
            Loop._time += dt;
            Loop._fixedAccumulator += dt;
            Deal2Broadcast("Start");
            while (Loop._fixedAccumulator >= Time.fixedDeltaTime - 1e-6)
            {
                Loop._fixedAccumulator -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Deal2Broadcast("FixedUpdate");
                Loop.Guard(() => Physics2D.Simulate(Time.fixedDeltaTime));
            }
            Time.deltaTime = dt;
            Deal2Broadcast("Start");
            Deal2Broadcast("Update");
            Deal2Broadcast("LateUpdate");
            Deal2Broadcast("OnGUI");
            while (Loop._pending.Count > 0)
            {
                Object[] list = Loop._pending.ToArray();
                Loop._pending.Clear();
                foreach (Object obj in list)
                    obj.Deal2Destroy();
            }
            Input.Deal2EndFrame();
        }

        /// <summary>"Start" 只发给还没开始的脚本，其他消息只发给已开始的</summary>
        private static void Deal2Broadcast(string message)
        {
            bool start = message == "Start";
            foreach (MonoBehaviour mb in Loop._behaviours.ToArray())
            {
                if (mb._started != start && !mb._destroyed && mb._awoken && mb.isActiveAndEnabled)
                {
                    mb._started = true;
                    mb.SendUnityMessage(message, null);
                }
            }
        }

        public static void Wait(float seconds)
        {
            for (int i = (int)Math.Round(seconds * 60f); i > 0; i--)
                Frame();
        }
        #endregion

        #region 输入
        /// <summary>点击名为 name 的激活、可交互按钮（找到多个时取最后一个），然后跑一帧</summary>
        public static bool Click(string name)
        {
            // Unlike Unity, where a click reaches a button through the EventSystem's raycast, this
            // invokes onClick directly on the last matching button. A node drawn over that button
            // does not block the click.
            GameObject node = Loop.AllActive().FindLast(go => go.name == name && go.GetComponent<Button>() != null && go.GetComponent<Button>().IsClickable());
            if (node == null)
                return false;
            Loop.Guard(node.GetComponent<Button>().onClick.Invoke);
            Frame();
            return true;
        }

        /// <summary>在激活节点 name 上按下（屏幕像素 x,y）：鼠标按下，OnPointerDown，然后跑一帧</summary>
        public static bool Press(string name, float x, float y)
        {
            GameObject node = Loop.AllActive().FindLast(go => go.name == name);
            if (node == null)
                return false;
            Input.mousePosition = new Vector3(x, y, 0f);
            Input._mouseDown = true;
            PointerEventData data = new PointerEventData();
            GameObject down = FindHandler<IPointerDownHandler>(node);
            Deal2Execute<IPointerDownHandler>(down, h => h.OnPointerDown(data));
            _pressed = down ?? FindHandler<IPointerClickHandler>(node);
            _hover = node;
            Frame();
            return true;
        }

        public static void Drag(float x, float y)
        {
            Input.mousePosition = new Vector3(x, y, 0f);
            Frame();
        }

        /// <summary>抬起：按下的节点收到 OnPointerUp，它也是点击处理者时再收到 OnPointerClick，然后跑一帧</summary>
        public static void Release()
        {
            PointerEventData data = new PointerEventData();
            Deal2Execute<IPointerUpHandler>(_pressed, h => h.OnPointerUp(data));
            if (_pressed != null && _hover != null && FindHandler<IPointerClickHandler>(_hover) == _pressed)
                Deal2Execute<IPointerClickHandler>(_pressed, h => h.OnPointerClick(data));
            _pressed = _hover = null;
            Frame();
        }

        /// <summary>Android 返回键按下一帧</summary>
        public static void Back()
        {
            Input._keysDown.Add(KeyCode.Escape);
            Frame();
        }

        /// <summary>节点或其最近的上级中第一个带有启用的 T 处理者的物体</summary>
        private static GameObject FindHandler<T>(GameObject node)
        {
            Transform t = node.transform;
            while (t != null && Handlers<T>(t.gameObject).Length == 0)
                t = t.parent;
            return t == null ? null : t.gameObject;
        }

        private static T[] Handlers<T>(GameObject go)
        {
            return go == null ? new T[0] : Array.FindAll(go.GetComponents<T>(), h => !(h is Behaviour) || ((Behaviour)(object)h).isActiveAndEnabled);
        }

        private static void Deal2Execute<T>(GameObject go, Action<T> action)
        {
            foreach (T h in Handlers<T>(go))
                Loop.Guard(() => action(h));
        }
        #endregion

        #region 显示与命令
        /// <summary>每个带 Text 的激活物体一行："路径 | 文字 | (x.xx, y.yy)"，换行显示为 \n</summary>
        public static string Show()
        {
            StringBuilder sb = new StringBuilder();
            foreach (GameObject go in Loop.AllActive())
            {
                Text text = go.GetComponent<Text>();
                if (text == null)
                    continue;
                string path = go.name;
                for (Transform t = go.transform.parent; t != null; t = t.parent)
                    path = t.name + "/" + path;
                Vector3 p = go.transform.position;
                sb.Append(path + " | " + (text.text ?? string.Empty).Replace("\r", string.Empty).Replace("\n", "\\n"));
                sb.Append(" | (" + Format(p.x) + ", " + Format(p.y) + ")\n");
            }
            return sb.ToString();
        }

        private static string Format(float v)
        {
            string s = v.ToString("0.00", CultureInfo.InvariantCulture);
            return s == "-0.00" ? "0.00" : s;
        }

        /// <summary>一行命令：wait S | click NAME | press NAME X Y | drag X Y | release | back | show | quit（返回 false）</summary>
        public static bool Command(string line, TextWriter output)
        {
            string[] parts = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
                return true;
            int n = parts.Length;
            string name = string.Join(" ", parts, 1, Math.Max(0, n - (parts[0] == "press" ? 3 : 1)));
            try
            {
                switch (parts[0])
                {
                    case "wait": Wait(Number(parts[1])); break;
                    case "click":
                        if (!Click(name))
                            output.WriteLine("no active button " + name);
                        break;
                    case "press":
                        if (!Press(name, Number(parts[n - 2]), Number(parts[n - 1])))
                            output.WriteLine("no active node " + name);
                        break;
                    case "drag": Drag(Number(parts[1]), Number(parts[2])); break;
                    case "release": Release(); break;
                    case "back": Back(); break;
                    case "show": output.Write(Show()); break;
                    case "quit":
                        // 退出前让在途的 WWW 请求跑完（最多约 5 秒），如同玩家停留片刻再关掉
                        for (int i = 0; i < 500 && WWW._pending > 0; i++)
                        {
                            Frame();
                            System.Threading.Thread.Sleep(10);
                        }
                        return false;
                    default: output.WriteLine("unknown command: " + line.Trim()); break;
                }
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
            {
                output.WriteLine("bad command: " + line.Trim());
            }
            return true;
        }

        private static float Number(string s)
        {
            return float.Parse(s, CultureInfo.InvariantCulture);
        }
        #endregion
    }
}
