// Stand-in for Unity's player services: Time, Resources (with the text view format), PlayerPrefs, Application,
// Screen, SystemInfo, Input, Debug and WWW (engine not available here).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Text.RegularExpressions;
using System.Web;

namespace UnityEngine
{
    public enum KeyCode { Escape = 27, Mouse0 = 323 }
    public enum RuntimePlatform { Android = 11, LinuxPlayer = 13 }
    public enum NetworkReachability { NotReachable = 0, ReachableViaLocalAreaNetwork = 2 }

    public enum SystemLanguage { Chinese = 6, English = 10, French = 14, ChineseSimplified = 40, ChineseTraditional = 41 }

    /// <summary>帧时间：Host.Frame 推进，每帧 1/60 秒乘 timeScale</summary>
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get { return (float)Loop._time; } }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
        /// <summary>
        /// Read-only here; Unity's Time.fixedDeltaTime has the same 0.02 default but can be set.
        /// </summary>
        public static float fixedDeltaTime { get; } = 0.02f;
    }

    public class TextAsset : Object
    {
        private readonly string _text;

        public TextAsset(string text) { _text = text; }
        public string text { get { return _text; } }
    }

    /// <summary>从可执行文件旁的 Resources/ 读取：GameObject 为 path.prefab.txt，TextAsset 为 path.txt，Sprite/AudioClip 为名字占位</summary>
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> _cache = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type systemTypeInstance)
        {
            string key = systemTypeInstance.Name + ":" + path;
            Object result;
            if (_cache.TryGetValue(key, out result) && result != null)
                return result;
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            // A Sprite or AudioClip placeholder is made for any path, even one with no asset
            // behind it, whereas Unity's Resources.Load returns null for a missing asset.
            if (systemTypeInstance.IsAssignableFrom(typeof(GameObject)) && File.Exists(file + ".prefab.txt"))
                result = ViewParser.Parse(file + ".prefab.txt");
            else if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)) && File.Exists(file + ".txt"))
                result = new TextAsset(File.ReadAllText(file + ".txt"));
            else if (systemTypeInstance == typeof(Sprite) || systemTypeInstance == typeof(AudioClip))
                result = (Object)Activator.CreateInstance(systemTypeInstance);
            if (result != null && !(result is GameObject))
                result.name = Path.GetFileName(path);
            return _cache[key] = result;
        }
    }

    /// <summary>视图文本：每行一个节点，两个空格一级缩进；"Name: Comp, Comp(field=value; field=value) [layer N] [inactive]"</summary>
    internal static class ViewParser
    {
        private const BindingFlags ALL = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        /// <summary>一个 [标签]，或 组件名 加可带括号嵌套的 (参数)</summary>
        private static readonly Regex PART = new Regex(@"\[(?<tag>[^\]]*)\]|(?<comp>[\w.]+)(\((?<args>([^()]|\((?<d>)|\)(?<-d>))*)\))?");
        private static readonly Dictionary<string, Type> _types = new Dictionary<string, Type>();

        internal static GameObject Parse(string file)
        {
            List<GameObject> stack = new List<GameObject>();
            GameObject root = null;
            string[] lines = File.ReadAllLines(file);
            Loop._loadingAsset = true;
            try
            {
                for (int i = 0; i < lines.Length; i++)
                {
                    string line = lines[i].TrimEnd();
                    if (line.Length == 0)
                        continue;
                    int depth = Math.Min((line.Length - line.TrimStart(' ').Length) / 2, stack.Count);
                    GameObject go;
                    try
                    {
                        go = ParseNode(line.Trim());
                    }
                    catch (Exception e)
                    {
                        throw new InvalidDataException(file + ":" + (i + 1) + ": " + e.Message, e);
                    }
                    stack.RemoveRange(depth, stack.Count - depth);
                    if (depth > 0)
                        go.transform.SetParent(stack[depth - 1].transform, false);
                    stack.Add(go);
                    root = root ?? go;
                }
            }
            finally
            {
                Loop._loadingAsset = false;
            }
            return root;
        }

        /// <summary>一个节点：RectTransform 列出时节点的 transform 为 RectTransform；Transform(...)/RectTransform(...) 设置它的值</summary>
        private static GameObject ParseNode(string text)
        {
            int colon = text.IndexOf(':');
            MatchCollection parts = PART.Matches(colon < 0 ? string.Empty : text.Substring(colon + 1));
            bool rect = false;
            foreach (Match m in parts)
                rect |= m.Groups["comp"].Value == "RectTransform";
            GameObject go = new GameObject(colon < 0 ? text : text.Substring(0, colon).Trim(), rect ? typeof(RectTransform) : null);
            foreach (Match m in parts)
            {
                string tag = m.Groups["tag"].Value.Trim();
                if (tag == "inactive")
                    go._activeSelf = false;
                else if (tag.StartsWith("layer "))
                    go.layer = int.Parse(tag.Substring(6));
                if (!m.Groups["comp"].Success)
                    continue;
                string comp = m.Groups["comp"].Value;
                Component c = comp == "Transform" || comp == "RectTransform" ? go.transform : go.AddComponent(FindType(comp));
                foreach (string assignment in m.Groups["args"].Value.Split(';'))
                {
                    int eq = assignment.IndexOf('=');
                    if (eq > 0)
                        SetMember(c, assignment.Substring(0, eq).Trim(), assignment.Substring(eq + 1).Trim());
                }
            }
            return go;
        }

        /// <summary>按类型名（或全名）在已加载的程序集中找组件类型</summary>
        private static Type FindType(string typeName)
        {
            Type found;
            if (_types.TryGetValue(typeName, out found))
                return found;
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types;
                }
                found = found ?? Array.Find(types, t => t != null && (t.Name == typeName || t.FullName == typeName) && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract);
            }
            if (found == null)
                throw new InvalidDataException("unknown component " + typeName);
            return _types[typeName] = found;
        }

        /// <summary>设置公有或非公有的字段/属性</summary>
        private static void SetMember(object target, string member, string raw)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                PropertyInfo p = t.GetProperty(member, ALL);
                FieldInfo f = t.GetField(member, ALL);
                if (p != null && p.CanWrite)
                    p.SetValue(target, ToValue(raw, p.PropertyType));
                else if (f != null)
                    f.SetValue(target, ToValue(raw, f.FieldType));
                else
                    continue;
                return;
            }
            throw new InvalidDataException("no member " + member + " on " + target.GetType().Name);
        }

        /// <summary>数字、true/false、文字（\n 为换行）、枚举名、Sprite/AudioClip 名、"x,y" / "x,y,z" / "r,g,b,a"</summary>
        private static object ToValue(string raw, Type type)
        {
            CultureInfo inv = CultureInfo.InvariantCulture;
            if (type == typeof(string))
                return raw.Replace("\\n", "\n");
            if (type.IsEnum)
                return Enum.Parse(type, raw, true);
            if (typeof(Object).IsAssignableFrom(type))
                return Resources.Load(raw, type);
            if (type.IsPrimitive)
                return Convert.ChangeType(raw, type, inv);
            float[] n = Array.ConvertAll(raw.Split(','), v => float.Parse(v, inv));
            if (type == typeof(Vector2))
                return new Vector2(n[0], n[1]);
            if (type == typeof(Vector3))
                return new Vector3(n[0], n[1], n.Length > 2 ? n[2] : 0f);
            if (type == typeof(Color))
                return new Color(n[0], n[1], n[2], n.Length > 3 ? n[3] : 1f);
            throw new InvalidDataException("cannot set a " + type.Name + " from text");
        }
    }

    /// <summary>存档：一个文件 persistentDataPath/playerprefs.txt，每次 Set/Save 写盘</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> _values;

        private static string file { get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); } }

        private static Dictionary<string, object> values
        {
            get
            {
                if (_values != null)
                    return _values;
                _values = new Dictionary<string, object>();
                foreach (string line in File.Exists(file) ? File.ReadAllLines(file) : new string[0])
                {
                    string[] parts = line.Split('\t');
                    string v = Uri.UnescapeDataString(parts[2]);
                    _values[Uri.UnescapeDataString(parts[1])] = parts[0] == "i" ? int.Parse(v, CultureInfo.InvariantCulture)
                        : parts[0] == "f" ? (object)float.Parse(v, CultureInfo.InvariantCulture) : v;
                }
                return _values;
            }
        }

        /// <summary>换了存档目录后下次读取时重新载入</summary>
        internal static void Deal2Reload() { _values = null; }

        private static T Get<T>(string key, T defaultValue)
        {
            object v;
            return values.TryGetValue(key, out v) && v is T ? (T)v : defaultValue;
        }

        private static void Set(string key, object value)
        {
            values[key] = value;
            // Each Set writes the whole file at once, whereas Unity keeps changes in memory until
            // Save is called or the application quits.
            Save();
        }

        public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
        public static float GetFloat(string key, float defaultValue = 0f) { return Get(key, defaultValue); }
        public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? string.Empty); }
        public static bool HasKey(string key) { return values.ContainsKey(key); }

        public static void DeleteKey(string key)
        {
            values.Remove(key);
            Save();
        }

        public static void Save()
        {
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, object> pair in values)
            {
                string type = pair.Value is int ? "i" : pair.Value is float ? "f" : "s";
                string v = pair.Value is float ? ((float)pair.Value).ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
                sb.Append(type).Append('\t').Append(Uri.EscapeDataString(pair.Key)).Append('\t').Append(Uri.EscapeDataString(v)).Append('\n');
            }
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(file, sb.ToString());
        }
    }

    public static class Application
    {
        private static string _persistentDataPath = Path.Combine(AppContext.BaseDirectory, "PersistentData");

        /// <summary>
        /// platform can be set here; Unity's Application.platform is read-only.
        /// </summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
        /// <summary>
        /// These values are fixed in code, whereas Unity takes the product name, version and
        /// identifier from the player settings and the reachability and language from the device.
        /// </summary>
        public static string productName { get { return "BallBounce"; } }
        public static string version { get { return "1.0.0"; } }
        public static string identifier { get { return "com.example.ballbounce"; } }
        public static NetworkReachability internetReachability { get; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static SystemLanguage systemLanguage { get; } = SystemLanguage.English;

        /// <summary>可设置（Host.Boot 和测试设置）；PlayerPrefs 随之改读该目录</summary>
        public static string persistentDataPath
        {
            get { return _persistentDataPath; }
            set
            {
                _persistentDataPath = value;
                PlayerPrefs.Deal2Reload();
            }
        }

        /// <summary>
        /// Only prints the URL; Unity's OpenURL opens it in the system browser or a matching app.
        /// </summary>
        public static void OpenURL(string url) { Console.Out.WriteLine("OpenURL: " + url); }
    }

    public static class Screen
    {
        /// <summary>
        /// Settable here and fixed at a portrait phone size by default; Unity's Screen.width and
        /// Screen.height are read-only and report the real display.
        /// </summary>
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
    }

    public static class SystemInfo
    {
        /// <summary>
        /// Fixed strings here; Unity reports the running device and operating system.
        /// </summary>
        public static string deviceModel { get { return "Stand-in Phone"; } }
        public static string operatingSystem { get { return "Android OS 10 / API-29"; } }
    }

    /// <summary>输入：状态由 Host 设置；Down 只在一帧内为真</summary>
    public static class Input
    {
        internal static readonly HashSet<KeyCode> _keysDown = new HashSet<KeyCode>();
        internal static bool _mouseDown;

        public static Vector3 mousePosition { get; internal set; }
        public static bool GetKeyDown(KeyCode key) { return _keysDown.Contains(key) || key == KeyCode.Mouse0 && _mouseDown; }

        internal static void Deal2EndFrame()
        {
            _keysDown.Clear();
            _mouseDown = false;
        }
    }

    /// <summary>日志：每条打印一行到标准输出；画线不做任何事</summary>
    public static class Debug
    {
        public static void Log(object message) { Console.Out.WriteLine(message ?? "Null"); }
        public static void LogWarning(object message) { Console.Out.WriteLine("Warning: " + (message ?? "Null")); }
        public static void LogError(object message) { Console.Out.WriteLine("Error: " + (message ?? "Null")); }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default(Color), float duration = 0f) { }
    }

    /// <summary>后台真实 HTTP GET；完成前 isDone 为 false</summary>
    public class WWW : IDisposable
    {
        private static readonly HttpClient _client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        private readonly CancellationTokenSource _cancel = new CancellationTokenSource();
        internal static int _pending;
        private volatile bool _isDone;
        private string _text = string.Empty;
        private string _error;

        public WWW(string url)
        {
            this.url = url;
            Interlocked.Increment(ref _pending);
            Task.Run(Deal2Get);
        }

        public string url { get; private set; }
        public bool isDone { get { return _isDone; } }
        public string error { get { return _isDone ? _error : null; } }
        public string text { get { return _isDone ? _text : string.Empty; } }

        private async Task Deal2Get()
        {
            try
            {
                using (HttpResponseMessage response = await _client.GetAsync(url, _cancel.Token))
                {
                    _text = await response.Content.ReadAsStringAsync();
                    if (!response.IsSuccessStatusCode)
                        _error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                _error = e.Message;
            }
            _isDone = true;
            Interlocked.Decrement(ref _pending);
        }

        public void Dispose() { _cancel.Cancel(); }

        /// <summary>表单编码，空格写作 '+'</summary>
        public static string EscapeURL(string s) { return HttpUtility.UrlEncode(s, Encoding.UTF8); }
    }
}
