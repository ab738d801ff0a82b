// Stand-in for the Magic ad/analytics SDK (platform SDK not available here): no ad is shown, each call prints one
// line saying what was asked, and online parameters come from online_params.txt in persistentDataPath.
using System;
using System.IO;
using com.alrolia.magicsdk;

namespace Magic
{
    /// <summary>SDK 单例：第一次取用时创建</summary>
    public class MagicSingleton<T> where T : class, new()
    {
        private static T _instance;

        public static T Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new T();
                return _instance;
            }
        }
    }

    public class MagicSdk
    {
        private static void Deal2Print(string what)
        {
            Console.Out.WriteLine("[MagicSdk] " + what);
        }

        #region 在线参数
        public string GetOnlineParam(string key) { return MagicOnlineParams.Get(key); }

        /// <summary>审核开关：check_ctrl 为 "1" 时打开</summary>
        public bool GetCheckCtrl() { return MagicOnlineParams.Get("check_ctrl") == "1"; }
        #endregion

        #region 广告
        public bool HasVideo() { return false; }
        public void ShowVideo() { Deal2Print("ShowVideo"); }
        public void ShowInterstitial() { Deal2Print("ShowInterstitial"); }
        public void ShowInterstitial(int type) { Deal2Print("ShowInterstitial(" + type + ")"); }
        public void ShowBanner() { Deal2Print("ShowBanner"); }
        public void ShowBannerTop() { Deal2Print("ShowBannerTop"); }
        public void HideBanner() { Deal2Print("HideBanner"); }
        public void SetHomeShowInterstitial(bool need2show) { Deal2Print("SetHomeShowInterstitial(" + need2show + ")"); }
        public void ShowExit() { Deal2Print("ShowExit"); }
        public void OpenFacebook(string url) { Deal2Print("OpenFacebook(" + url + ")"); }
        #endregion

        #region 统计
        public void onEvent(string eventId) { Deal2Print("onEvent(" + eventId + ")"); }
        public void onEvent(string eventId, string value) { Deal2Print("onEvent(" + eventId + ", " + value + ")"); }
        public void startLevel(string level) { Deal2Print("startLevel(" + level + ")"); }
        public void finishLevel(string level) { Deal2Print("finishLevel(" + level + ")"); }
        public void failLevel(string level) { Deal2Print("failLevel(" + level + ")"); }
        public void AdjustEvent(string eventToken) { Deal2Print("AdjustEvent(" + eventToken + ")"); }
        #endregion
    }
}

namespace com.alrolia.magicsdk
{
    /// <summary>平台服务器下发的在线参数：persistentDataPath/online_params.txt，每行 "key&lt;TAB&gt;value"；没有的键为 ""</summary>
    public static class MagicOnlineParams
    {
        public const string FILE_NAME = "online_params.txt";

        public static string Get(string key)
        {
            string file = Path.Combine(UnityEngine.Application.persistentDataPath, FILE_NAME);
            if (File.Exists(file))
            {
                foreach (string line in File.ReadAllLines(file))
                {
                    int tab = line.IndexOf('\t');
                    if (tab > 0 && line.Substring(0, tab) == key)
                        return line.Substring(tab + 1);
                }
            }
            return string.Empty;
        }
    }
}
