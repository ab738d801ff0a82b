/*
 * Static front for the ad and analytics SDK singleton. Most methods forward a single call. The
 * gating helpers fetch a whole online option group, pull fields out of it with
 * ParseUMengOnlineConfig, and use a play count to decide whether to show an interstitial, a
 * banner, a rating prompt or an icon. Option strings are fetched again on every call. The class
 * also opens the store page and builds a feedback mailto link carrying app and device details.
 */
using System;
using UnityEngine;
using Magic;

public static class MagicSDKUtil
{
    #region 在线配置key
    /// <summary>
    /// IN_APP_OPTS and IN_APP_AD_OPTS name whole option groups passed to MagicGetOnlineParam. Keys
    /// such as RATE_POP, INTERSTITIAL_START or AD_BANNER name fields read inside a group's
    /// {key=value} text.
    /// </summary>
    public const string IN_APP_OPTS = "in_app_opts";
    public const string RATE_POP = "rate_pop";
    public const string RATE_POP_TYPE = "rate_pop_type";
    public const string GUIDE_ICON_SWT = "guide_icon_swt";
    public const string RESULT_ICON_SWT = "result_icon_swt";
    public const string GUIDE_ICON_TYPE = "guide_icon_type";
    public const string FB_EVENT_ICON_SWT = "FB_event_icon_swt";
    public const string IN_APP_AD_OPTS = "in_app_ad_opts";

    public const string INTERSTITIAL_START = "interstitial_start";
    public const string AD_INTERSTITIAL = "ad_interstitial";
    public const string BANNER_START = "banner_start";
    public const string AD_BANNER = "ad_banner";
    public const string IN_APP_ADJUST_OPTS = "in_app_adjust_opts";
    public const string EVENT_IDS = "event_ids";
    public const string EVENT_1_OPTS = "event1_opts";
    public const string EVENT_2_OPTS = "event2_opts";
    public const string EVENT_3_OPTS = "event3_opts";
    public const string IN_GAME_OPTS = "in_game_opts";
    public const string FREE_COIN_SWT = "free_coin_swt";
    public const string CHAN_UNLOCK = "challenge_accu_unlock";
    public const string PROP_UNLOCK = "prop_accu_unlock";

    public const string IN_GAME_URL = "in_game_url";
    public const string GUIDE_ICON_URL_HOME = "guide_icon_url_home";
    public const string GUIDE_ICON_URL_RESULT = "guide_icon_url_result";
    public const string FB_EVENT_ICON_URL = "FB_event_icon_url";
    #endregion
    
    #region 在线参数
    /// <summary>
    /// Returns the SDK's raw string for one online key. The helpers below pass group keys and parse
    /// out the fields themselves.
    /// </summary>
    public static string MagicGetOnlineParam(string str)
    {
        return MagicSingleton<MagicSdk>.Instance.GetOnlineParam(str);
    }
    #endregion
    
    #region 视频广告
    public static bool MagicHasVideo()
    {
        return MagicSingleton<MagicSdk>.Instance.HasVideo();
    }
    
    public static void MagicShowVideo()
    {
        MagicSingleton<MagicSdk>.Instance.ShowVideo();
    }
    #endregion
    
    #region 插页
    public static void MagicShowInterstitial()
    {
        MagicSingleton<MagicSdk>.Instance.ShowInterstitial();
    }
    
    public static void MagicShowInterstitial(int type)
    {
        MagicSingleton<MagicSdk>.Instance.ShowInterstitial(type);
    }
    #endregion
    
    #region 横幅
    /// <summary>
    /// Type 1 shows the top banner; 0 and every other value fall back to the default banner.
    /// </summary>
    public static void MagicShowBanner(int type = 0)
    {
        if (type == 1)
        {
            MagicSingleton<MagicSdk>.Instance.ShowBannerTop();
        }
        else if (type == 0)
        {
            MagicSingleton<MagicSdk>.Instance.ShowBanner();
        }
        else
        {
            MagicSingleton<MagicSdk>.Instance.ShowBanner();
        }
    }
    
    public static void MagicSetShowHomeAD(bool need2show)
    {
        MagicSingleton<MagicSdk>.Instance.SetHomeShowInterstitial(need2show);
    }
    
    public static void MagicHideBanner()
    {
        MagicSingleton<MagicSdk>.Instance.HideBanner();
    }
    #endregion
    
    #region Exit
    public static void MagicShowExit()
    {
        MagicSingleton<MagicSdk>.Instance.ShowExit();
    }
    #endregion
    
    #region Analytics
    public static void MagicOnEvent(string firstStr)
    {
        MagicSingleton<MagicSdk>.Instance.onEvent(firstStr);
    }
    
    public static void MagicOnEvent(string firstStr, string secondStr)
    {
        MagicSingleton<MagicSdk>.Instance.onEvent(firstStr, secondStr);
    }
    
    /// <summary>
    /// Level start, finish and fail pass the level string unchanged to the SDK.
    /// </summary>
    public static void MagicStartLevel(string level)
    {
        MagicSingleton<MagicSdk>.Instance.startLevel(level);
    }
    
    public static void MagicFinishLevel(string level)
    {
        MagicSingleton<MagicSdk>.Instance.finishLevel(level);
    }
    
    public static void MagicFailLevel(string level)
    {
        MagicSingleton<MagicSdk>.Instance.failLevel(level);
    }
    
    public static void MagicADjustEvent(string eventStr)
    {
        MagicSingleton<MagicSdk>.Instance.AdjustEvent(eventStr);
    }
    #endregion
    
    #region 审核开关
    /// <summary>
    /// ShowRateBoard reads this switch and picks the custom five-star panel only when it returns
    /// false.
    /// </summary>
    public static bool MagicGetCheckCtrl()
    {
        return MagicSingleton<MagicSdk>.Instance.GetCheckCtrl();
    }
    #endregion
    
    #region helpers
    public static void OpenFaceboolURL(string url)
    {
        MagicSingleton<MagicSdk>.Instance.OpenFacebook(url);
    }
	
	#region 插页广告
    /// <summary>
    /// Gates on interstitial_start first. When present, it blocks the ad if it is 0 and
    /// isShowOrRate is false, or if it exceeds playTrack; for example, start 3 blocks playTrack 1
    /// and 2. int.Parse throws on a value that is not an integer.
    /// </summary>
    public static void ShowInterstialAD(int playTrack, bool isShowOrRate, int type = 0)
    {
        int playTimes = -1;
        string value = MagicGetOnlineParam(IN_APP_AD_OPTS);
        Debug.Log("onlineParams = " + value + ",isShowOrRate = " + isShowOrRate + ",playTrack = " + playTrack + ",type = " + type);
        string inerstialBegin = ParseUMengOnlineConfig(value, INTERSTITIAL_START);
        if (!string.IsNullOrEmpty(inerstialBegin))
        {
            playTimes = int.Parse(inerstialBegin);
            Debug.Log("interstitial_start = " + playTimes);
            if ((playTimes == 0 && !isShowOrRate) || playTimes > playTrack)
            {
                return;
            }
        }
        string str = ParseUMengOnlineConfig(value, AD_INTERSTITIAL);
        Debug.Log("AD_INTERSTITIAL = " + str);
        // A missing ad_interstitial field means no ad is shown.
        if (string.IsNullOrEmpty(str))
        {
            return;
        }
        // Invariant culture keeps a value such as 0.25 parsing on devices whose locale uses a
        // decimal comma.
        double num = System.Convert.ToDouble(str, System.Globalization.CultureInfo.InvariantCulture);
        Debug.Log("AD_INTERSTITIAL number = " + num);
        if (num != 0)
        {
            // Values below 1 act as a probability: 0.3 shows the ad when the random draw in [0,1]
            // is at most 0.3. A negative value never shows it.
            if (num < 1)
            {
                double seed = UnityEngine.Random.Range(0f, 1f);
                if (seed <= num)
                {
                    MagicShowInterstitial(type);
                }
            }
            else
            {
                // Values of 1 or more round up to a period. For example, 2.5 becomes 3, so the ad
                // shows when playTrack is 0, 3, 6, 9 and so on.
                int end = Mathf.CeilToInt((float)num);
                if (playTrack % end == 0)
                {
                    MagicShowInterstitial(type);
                }
            }
        }
    }
    /// 此方法为自定义参数触发广告时调用，一般用于关卡数广告开关
    public static void ShowInterstialAD(string paramsKey, int playTrack, bool isShowOrRate, int type = 0)
    {
        int playTimes = -1;
        string value = MagicGetOnlineParam(IN_APP_AD_OPTS);
        Debug.Log("onlineParams = " + value + ",isShowOrRate = " + isShowOrRate + ",playTrack = " + playTrack + ",type = " + type);
        string inerstialBegin = ParseUMengOnlineConfig(value, INTERSTITIAL_START);
        if (!string.IsNullOrEmpty(inerstialBegin))
        {
            playTimes = int.Parse(inerstialBegin);
            Debug.Log("interstitial_start = " + playTimes);
            if ((playTimes == 0 && !isShowOrRate) || playTimes > playTrack)
            {
                return;
            }
        }
        // Same start gate and rate rules as the overload without paramsKey, but the rate is read
        // from the caller-chosen field inside IN_APP_AD_OPTS.
        string str = ParseUMengOnlineConfig(value, paramsKey);
        Debug.Log(paramsKey + " = " + str);
        if (string.IsNullOrEmpty(str))
        {
            return;
        }
        double num = System.Convert.ToDouble(str, System.Globalization.CultureInfo.InvariantCulture);
        Debug.Log(paramsKey + " number = " + num);
        if (num != 0)
        {
            if (num < 1)
            {
                double seed = UnityEngine.Random.Range(0f, 1f);
                if (seed <= num)
                {
                    MagicShowInterstitial(type);
                }
            }
            else
            {
                int end = Mathf.CeilToInt((float)num);
                if (playTrack % end == 0)
                {
                    MagicShowInterstitial(type);
                }
            }
        }
    }
	#endregion
	
	#region 横幅广告
    /// <summary>
    /// Applies the same start gate using banner_start, then maps the ad_banner field. 0 hides the
    /// banner, 2 shows it only when isShowOrRate is true, and any other integer shows it.
    /// </summary>
    public static void ShowBannerAD(int playTrack, bool isShowOrRate)
    {
        string value = MagicGetOnlineParam(IN_APP_AD_OPTS);
        Debug.Log("isShowOrRate = " + isShowOrRate);
        Debug.Log("onlineParams = " + value);
        int bannerStart = -1;
        string str = ParseUMengOnlineConfig(value, BANNER_START);
        if (!string.IsNullOrEmpty(str))
        {
            bannerStart = int.Parse(str);
            Debug.Log("bannerStart = " + bannerStart);
            if ((bannerStart == 0 && !isShowOrRate) || bannerStart > playTrack)
            {
                return;
            }
        }
        string param = ParseUMengOnlineConfig(value, AD_BANNER);
        Debug.Log("AD_BANNER =" + param);
        if (string.IsNullOrEmpty(param))
        {
            return;
        }
        // Convert.ToInt32 parses with the current culture and throws on text that is not an
        // integer.
        bannerStart = System.Convert.ToInt32(param);
        Debug.Log("AD_BANNER number =" + bannerStart);
        switch (bannerStart)
        {
            case 0:
                MagicHideBanner();
                break;
            case 1:
                MagicShowBanner();  //显示1.0版banner
                break;
            case 2:
                if (isShowOrRate)
                {
                    MagicShowBanner();  //显示1.0版banner
                }
                break;
            case 3:
                MagicShowBanner();  //显示1.0版banner
                break;
            default:
                MagicShowBanner();  //显示1.0版banner
                break;
        }
    }
    /// <summary>
    /// Same flow as the overload without paramsKey, except the banner mode is read from paramsKey
    /// instead of ad_banner.
    /// </summary>
    public static void ShowBannerAD(string paramsKey, int playTrack, bool isShowOrRate)
    {
        string value = MagicGetOnlineParam(IN_APP_AD_OPTS);
        Debug.Log("DataRecord.IsShowRateBoard = " + isShowOrRate);
        Debug.Log("onlineParams = " + value);
        int bannerStart = -1;
        string str = ParseUMengOnlineConfig(value, BANNER_START);
        if (!string.IsNullOrEmpty(str))
        {
            bannerStart = int.Parse(str);
            Debug.Log("bannerStart = " + bannerStart);
            if ((bannerStart == 0 && !isShowOrRate) || bannerStart > playTrack)
            {
                return;
            }
        }
        string param = ParseUMengOnlineConfig(value, paramsKey);
        Debug.Log("AD_BANNER =" + param);
        if (string.IsNullOrEmpty(param))
        {
            return;
        }
        bannerStart = System.Convert.ToInt32(param);
        Debug.Log("AD_BANNER number =" + bannerStart);
        switch (bannerStart)
        {
            case 0:
                MagicHideBanner();
                break;
            case 1:
                MagicShowBanner();  //显示1.0版banner
                break;
            case 2:
                if (isShowOrRate)
                {
                    MagicShowBanner();  //显示1.0版banner
                }
                break;
            case 3:
                MagicShowBanner();  //显示1.0版banner
                break;
            default:
                MagicShowBanner();  //显示1.0版banner
                break;
        }
    }
	#endregion
    
    /// <summary>
    /// Returns true once rate_pop is nonzero and playTrack has reached it; for example, rate_pop 5
    /// gives false at 4 and true at 5. It returns false at once when isShowOrRate is true or the
    /// field is missing. The out flag asks for the custom panel only when rate_pop_type is 1 and
    /// the check switch is off.
    /// </summary>
    public static bool ShowRateBoard(int playTrack, bool isShowOrRate, out bool isShow5StarPanel)
    {
        isShow5StarPanel = false;
        if (isShowOrRate)
        {
            return false;
        }
        string value = MagicGetOnlineParam(IN_APP_OPTS);
        string str = ParseUMengOnlineConfig(value, RATE_POP);
        if (string.IsNullOrEmpty(str))
        {
            return false;
        }
        int val = System.Convert.ToInt32(str);
        if (val != 0 && playTrack >= val)
        {
            string param = ParseUMengOnlineConfig(value, RATE_POP_TYPE);
            // A missing rate_pop_type counts as 0, which leaves the out flag false.
            int type = string.IsNullOrEmpty(param) ? 0 : System.Convert.ToInt32(param);
            Debug.Log("RATE_POP_TYPE = " + type);
            if (type == 1 && !MagicGetCheckCtrl())
            {
                //显示自定义版五星评价面板
                isShow5StarPanel = true;
            }
            else
            {
                isShow5StarPanel = false;
            }
            Debug.Log("isShow5StarPanel = " + isShow5StarPanel);
            return true;
        }
        return false;
    }
    
    /// 我的更多游戏按钮功能开关（home界面）
    public static int GetInfo2HomeIcon()
    {
        // Returns -1 when guide_icon_swt is missing or below 1, or when guide_icon_type is
        // missing. Otherwise it returns guide_icon_type as an integer.
        string value = MagicGetOnlineParam(IN_APP_OPTS);
        string str = ParseUMengOnlineConfig(value, GUIDE_ICON_SWT);
        if (string.IsNullOrEmpty(str))
        {
            return -1;
        }
        int swt = System.Convert.ToInt32(str);
        if (swt >= 1)
        {
            string param = ParseUMengOnlineConfig(value, GUIDE_ICON_TYPE);
            if (string.IsNullOrEmpty(param))
            {
                return -1;
            }
            else
            {
                //0:geticon  1:mygame
                return System.Convert.ToInt32(param);
            }
        }
        return -1;
    }
    
    /// 我的更多游戏按钮功能开关（结算界面）
    public static int GetInfo2OverIcon()
    {
        // Works like the home version but is switched by result_icon_swt; the returned type still
        // comes from guide_icon_type.
        string value = MagicGetOnlineParam(IN_APP_OPTS);
        string str = ParseUMengOnlineConfig(value, RESULT_ICON_SWT);
        if (string.IsNullOrEmpty(str))
        {
            return -1;
        }
        int swt = System.Convert.ToInt32(str);
        if (swt >= 1)
        {
            string param = ParseUMengOnlineConfig(value, GUIDE_ICON_TYPE);
            if (string.IsNullOrEmpty(param))
            {
                return -1;
            }
            else
            {
                //0:geticon  1:mygame
                return System.Convert.ToInt32(param);
            }
        }
        return -1;
    }
    public static void OpenAppStoreURL()
    {
        // Builds this app's store details page from its bundle identifier.
        Application.OpenURL("https://play.google.com/store/apps/details?id=" + Application.identifier);
    }
    
    public static void SendEmailToUS()
    {
        string emailAddress = "support@mail.example";
        // The subject is the product name with version, device model and OS in parentheses,
        // escaped so the whole mailto stays one URL.
        string subject = MyEscapeURL(Application.productName + "(" + MyPhoneInfo() + ")");
        string body = MyEscapeURL("Please write down your idea\nThanks! ");
        Application.OpenURL("mailto:" + emailAddress + "?subject=" + subject + "&body=" + body);
    }
    
    private static string MyEscapeURL(string url)
    {
        // EscapeURL writes spaces as '+', which a mailto query does not read back as spaces, so
        // each '+' is rewritten as %20.
        return WWW.EscapeURL(url).Replace("+", "%20");
    }
    
    private static string MyPhoneInfo()
    {
        string osInfo = SystemInfo.operatingSystem;
        string version = Application.version;
        string deviceModel = SystemInfo.deviceModel;
        // Joins version, device model and OS with " ," between them.
        return version + " ," + deviceModel + " ," + osInfo;
    }
    
    #region 解析友盟的在线参数，U-一读自动发布系统
    /// <summary>
    /// Scans text made of {key=value} blocks and returns the value of the first block whose key
    /// equals keyStr. It returns an empty string when no block matches or either argument is null
    /// or empty. Spaces, tabs and newlines are dropped everywhere, and text outside braces is
    /// ignored. Only the first '=' in a block splits it, so later '=' signs stay in the value. For
    /// example, '{a=1} { b = 2 }' with key 'b' yields '2'.
    /// </summary>
    public static string ParseUMengOnlineConfig(string str, string keyStr)
    {
        if (!string.IsNullOrEmpty(str) && !string.IsNullOrEmpty(keyStr))
        {
            int stringLength = str.Length;
            string val = string.Empty;
            string val2 = string.Empty;
            bool bIsEqualMark = false;
            bool bIsLeftBrace = false;
            for (int i = 0; i < stringLength; i++)
            {
                bool bIsNotNull = (str[i] != ' ') && (str[i] != '\n') && (str[i] != '\t');
                if (str[i] == '{')
                {
                    bIsLeftBrace = true;
                }
                else if (str[i] == '}')
                {
                    bIsLeftBrace = false;
                    bIsEqualMark = false;
                    // Keys are compared only when a block closes, so a final block with no '}' is
                    // never matched.
                    if (string.Compare(keyStr, val) == 0)
                    {
                        return val2;
                    }
                    val = string.Empty;
                    val2 = string.Empty;
                }
                else if (str[i] == '=' && bIsLeftBrace && !bIsEqualMark)
                {
                    bIsEqualMark = true;
                }
                else if (bIsNotNull && !bIsEqualMark && bIsLeftBrace)
                {
                    val += str[i];
                }
                else if (bIsEqualMark && bIsNotNull)
                {
                    val2 += str[i];
                }
            }
        }
        else
        {
            Debug.Log("Maybe UMengOnlineConfigSTR is unable !");
        }
        Debug.Log("Can Get " + keyStr + " OnlineSTR");
        return string.Empty;
    }
    #endregion 
    #endregion
}
