/*
 * Shows the in-game HUD and keeps it in step with the current GamingScene through events. Open
 * looks up the scene and resets the HUD. Opened subscribes the handlers and then asks the scene to
 * push its current values. Closed unsubscribes them. The speed button changes Time.timeScale only
 * until the recycle button is hidden or the panel opens or closes. The touch area reports press
 * state to the scene, and the pause and back buttons open PausePanel.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 游戏界面：显示分数、进度、剩余行数、金币和小球数目，提供加速、回收、暂停按钮和触摸区域
/// </summary>
public class GamePanel : CPanel
{
    #region 变量
    Text _text_score;
    Image _image_progress;
    Text _text_ballcount;
    Text _text_rows;
    Text _text_coins;
    Button _button_speed;
    Button _button_recycle;
    Button _button_pause;
    GameObject _warning_obj;

    GamingScene _gamingScene;
    /// <summary>
    /// 加速按钮对应的速度
    /// </summary>
    int _speed = 1;
    /// <summary>
    /// 是否改变过 Time.timeScale
    /// </summary>
    bool _isSpeedChanged = false;
    #endregion

    public GamePanel() : base("game_panel")
    {
    }

    public override void DoStart()
    {
        base.DoStart();
        _text_score = GetComponentInNode<Text>("Text_score");
        _image_progress = GetComponentInNode<Image>("Image_progress");
        _text_ballcount = GetComponentInNode<Text>("Text_ballcount");
        _text_rows = GetComponentInNode<Text>("Text_rows");
        _text_coins = GetComponentInNode<Text>("Text_coins");
        _button_speed = GetComponentInNode<Button>("Button_speed");
        _button_recycle = GetComponentInNode<Button>("Button_recycle");
        _button_pause = GetComponentInNode<Button>("Button_pause");
        // The RectTransform is looked up only to reach its GameObject.
        _warning_obj = GetComponentInNode<RectTransform>("Image_warning").gameObject;

        _button_speed.onClick.AddListener(OnSpeed);
        _button_recycle.onClick.AddListener(OnRecycle);
        _button_pause.onClick.AddListener(OnPause);

        GameObject touchArea = GetComponentInNode<RectTransform>("TouchArea").gameObject;
        // Relies on _gamingScene, which is assigned in Open.
        WEventTriggerListener.Get(touchArea).onDown = (GameObject obj) => _gamingScene.isTouching = true;
        WEventTriggerListener.Get(touchArea).onUp = (GameObject obj) => _gamingScene.isTouching = false;
    }

    public override void Open(bool direct = false, params object[] args)
    {
        // The cast gives null if the current scene is not a GamingScene.
        _gamingScene = WEntry.instance.GetManager<GameSceneManager>().currentScene as GamingScene;
        // Clears any speed-up left over from a previous session before the panel is shown.
        Deal2ResetSpeed();
        _button_recycle.gameObject.SetActive(false);
        _warning_obj.SetActive(false);
        // The starting coin count comes from the saved balance; later changes arrive through
        // OnChangeCoins.
        _text_coins.text = DataSingleton.Instance.GameCoin.ToString();
        base.Open(direct, args);
    }

    protected override void Opened()
    {
        base.Opened();
        _gamingScene.onChangeScore += OnChangeScore;
        _gamingScene.onBallCountChange += OnBallCountChange;
        _gamingScene.onAddSpeedControll += OnAddSpeedControll;
        _gamingScene.onShowRecycleButton += OnShowRecycleButton;
        _gamingScene.onDeadWarning += OnDeadWarning;
        _gamingScene.onChangeCoins += OnChangeCoins;
        _gamingScene.onChangeConfig += OnChangeConfig;
        _gamingScene.onClosedDeadWarning += OnClosedDeadWarning;
        // Runs after every subscription so that the values it pushes reach these handlers.
        _gamingScene.Deal2UpdateGameUIInfo();
    }

    protected override void Closed()
    {
        // 视图预加载后未打开过的面板也会收到关闭
        if (_gamingScene != null)
        {
            _gamingScene.onChangeScore -= OnChangeScore;
            _gamingScene.onBallCountChange -= OnBallCountChange;
            _gamingScene.onAddSpeedControll -= OnAddSpeedControll;
            _gamingScene.onShowRecycleButton -= OnShowRecycleButton;
            _gamingScene.onDeadWarning -= OnDeadWarning;
            _gamingScene.onChangeCoins -= OnChangeCoins;
            _gamingScene.onChangeConfig -= OnChangeConfig;
            _gamingScene.onClosedDeadWarning -= OnClosedDeadWarning;
            // Cleared so that a press held when the panel closes does not stay active in the
            // scene.
            _gamingScene.isTouching = false;
        }
        Deal2ResetSpeed();
        base.Closed();
    }

    /// <summary>
    /// 加速只在本回合有效：回合结束或关闭面板时恢复正常速度
    /// </summary>
    void Deal2ResetSpeed()
    {
        _button_speed.gameObject.SetActive(false);
        if (_isSpeedChanged)
        {
            // Time.timeScale is restored only if this panel changed it.
            Time.timeScale = 1f;
            _isSpeedChanged = false;
        }
    }

    #region 场景消息
    void OnChangeScore(int score, float fillCount)
    {
        _text_score.text = score.ToString();
        _image_progress.fillAmount = fillCount;
    }

    /// <summary>
    /// 小球数目显示在小球所在位置（世界坐标转为屏幕像素）
    /// </summary>
    void OnBallCountChange(float count, Vector2 position)
    {
        _text_ballcount.text = "x" + count;
        // World position is converted to screen pixels, then to an offset from the screen centre.
        // For example, on a 1080x1920 screen, a point at pixel (540, 200) becomes (0, -760).
        Vector3 screenPos = _gamingScene.gamingCamera.camera.WorldToScreenPoint(position);
        _text_ballcount.GetComponent<RectTransform>().anchoredPosition = new Vector2(screenPos.x - Screen.width / 2f, screenPos.y - Screen.height / 2f);
    }

    void OnAddSpeedControll(int speed)
    {
        _speed = speed;
        _button_speed.gameObject.SetActive(true);
        // Remembers the multiplier for OnSpeed and shows it on the button; for example, 2 shows
        // "x2".
        _button_speed.GetComponentInChildren<Text>().text = "x" + speed;
    }

    void OnShowRecycleButton(bool show, bool[] enables)
    {
        _button_recycle.gameObject.SetActive(show);
        // A null or empty enables array means interactable; otherwise the first element decides.
        _button_recycle.interactable = enables == null || enables.Length == 0 || enables[0];
        if (!show)
        {
            // Hiding the recycle button ends the round, so any speed-up is undone here.
            Deal2ResetSpeed();
        }
    }

    void OnDeadWarning()
    {
        _warning_obj.SetActive(true);
    }

    void OnClosedDeadWarning()
    {
        _warning_obj.SetActive(false);
    }

    void OnChangeCoins(int coins)
    {
        _text_coins.text = coins.ToString();
    }

    /// <summary>
    /// config_1 为下一个待出现的配置行，-1 表示已全部出现
    /// </summary>
    void OnChangeConfig(int config_1, string config_2)
    {
        // Turns a row index into a count: -1 shows 0 and 4 shows 5.
        _text_rows.text = Mathf.Max(0, config_1 + 1).ToString();
    }
    #endregion

    #region 按钮事件
    protected override void OnPressBack()
    {
        base.OnPressBack();
        // The back key acts like the pause button.
        OnPause();
    }

    void OnPause()
    {
        WEntry.instance.GetManager<WAudioManager>().Play(10003);
        WEntry.instance.GetManager<GameUIManager>().OpenPanel<PausePanel>();
    }

    void OnSpeed()
    {
        WEntry.instance.GetManager<WAudioManager>().Play(10003);
        // The button is hidden after a press, so speed goes up once per round until
        // Deal2ResetSpeed shows it again through OnAddSpeedControll.
        Time.timeScale = _speed;
        _isSpeedChanged = true;
        _button_speed.gameObject.SetActive(false);
    }

    void OnRecycle()
    {
        WEntry.instance.GetManager<WAudioManager>().Play(10003);
        _gamingScene.Deal2RecycleAllBalls();
    }
    #endregion
}
