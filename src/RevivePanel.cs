/*
 * Offers the player a revive by watching a video, under a countdown. Open stores an optional
 * Action from args[0]. Opened starts the clock, and DoUpdate runs it down while updating the fill
 * bar and the seconds label. Pressing the watch button stops the clock, closes the panel, runs the
 * stored callback and requests a video. If the clock runs out, the panel closes and the scene goes
 * to game over. Holding a finger on the background makes the countdown run three times faster.
 */
using UnityEngine;
using UnityEngine.UI;

public class RevivePanel : CPanel
{
    Text _text_title;
    Text _text_timeCounter;
    Text _text_content;
    /// <summary>
    /// Taken from Open's first argument and invoked from the close callback when the player chooses
    /// to watch.
    /// </summary>
    System.Action watchAdCallBack;

    Button _button_watchAD;
    Button _button_panel;

    Image _image_timeProcess;

    const float AnimTime = 0.5f;

    /// <summary>
    /// TIME is the countdown length in seconds. A _timeClock of -1 means idle, and DoUpdate counts
    /// only while the clock is above zero.
    /// </summary>
    const float TIME = 5f;
    float _timeClock = -1;

    /// <summary>
    /// The countdown rate is 1 while released and 3 while the background is held.
    /// </summary>
    float _speed = 1.0f;

    public RevivePanel() : base("revive_panel")
    {
    }

    public override void DoStart()
    {
        base.DoStart();

        _button_panel = GetComponentInNode<Button>("BackGround");
        _text_title = GetComponentInNode<Text>("Continue");
        _text_timeCounter = GetComponentInNode<Text>("Text_revivetime");
        _text_content = GetComponentInNode<Text>("OneMoreChance");
        _button_watchAD = GetComponentInNode<Button>("Button_continue");

        _image_timeProcess = GetComponentInNode<Image>("Image_progress");

        _button_watchAD.onClick.AddListener(OnWatchAD);

        WEventTriggerListener.Get(_button_panel.gameObject).onUp = OnTouchUp;
        WEventTriggerListener.Get(_button_panel.gameObject).onDown = OnTouchDown;
    }

    public override void UpdateLanguage(SystemLanguage currentLanguage)
    {
        base.UpdateLanguage(currentLanguage);

        _text_title.text = WTools.GetLanguageText(105001, currentLanguage);
        _text_content.text = WTools.GetLanguageText(105002, currentLanguage);

        _button_watchAD.GetComponentInChildren<Text>().text = WTools.GetLanguageText(105003, currentLanguage);
    }

    public override void Open(bool direct = false, params object[] args)
    {
        base.Open(direct, args);

        if (args != null && args.Length >= 1)
        {
            // A non-Action argument becomes null through as. With no arguments, the callback from
            // the previous open is kept.
            watchAdCallBack = args[0] as System.Action;
        }

        _text_timeCounter.text = "5";
    }

    protected override void Opened()
    {
        base.Opened();
        // The countdown starts in Opened, not in Open, so the label stays at its initial value
        // until then.
        _timeClock = TIME;
    }

    public override void Close(bool direct = false)
    {
        // Close resets the clock, speed and bar, so the next open starts full and at normal speed.
        _timeClock = -1;
        _speed = 1.0f;

        _image_timeProcess.fillAmount = 1;

        base.Close(direct);
    }

    public override void DoUpdate()
    {
        base.DoUpdate();

        if (_timeClock > 0f)
        {
            // Example: at speed 3 with deltaTime 0.02 the clock drops 0.06 per frame, so the 5
            // seconds pass in about 1.67 real seconds.
            _timeClock -= Time.deltaTime * _speed;

            _image_timeProcess.fillAmount = _timeClock / TIME;

            // Rounding up means 4.2 shows 5 and 0.3 shows 1, so the label reads 0 only when the
            // clock has run out.
            _text_timeCounter.text = Mathf.CeilToInt(_timeClock).ToString();

            // The clock may overshoot below zero; OnOverGame then sets it to -1 so ticking stops.
            if (_timeClock <= 0f)
            {
                OnOverGame();
            }

        }
    }

    void OnWatchAD()
    {
        WEntry.instance.GetManager<WAudioManager>().Play(10003);

        // The clock is stopped first so DoUpdate cannot trigger game over while the panel is
        // closing.
        _timeClock = -1;
       
        WEntry.instance.GetManager<GameUIManager>().ClosePanel(GetType(), false, (WPanel panel) =>
        {
            if (watchAdCallBack != null)
            {
                watchAdCallBack();
            }
        });

        Debug.Log("<color=blue>播放视频广告</color>");
        MagicSDKUtil.MagicOnEvent("revive_video");
        MagicSDKUtil.MagicShowVideo();

    }

    void OnOverGame()
    {
        _timeClock = -1;

        WEntry.instance.GetManager<GameUIManager>().ClosePanel(GetType(), false,
            (WPanel obj) =>
            {
                (WEntry.instance.GetManager<GameSceneManager>().currentScene as GamingScene).Deal2OverGame();
            });
    }

    void OnTouchUp(GameObject obj)
    {
        _speed = 1f;
      
    }

    void OnTouchDown(GameObject obj)
    {
        _speed = 3f;
    }

}
