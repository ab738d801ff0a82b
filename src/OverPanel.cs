/*
 * Drives the game-over screen. DoStart loads four sound and music sprites, finds the child widgets
 * by name and wires five buttons. Open sets each toggle sprite from the audio manager's live
 * volume, caches the current scene as a GamingScene and hides both score groups. When the item
 * icon feature is on, Open also builds the item icon if needed and asks it to show. Close hides
 * that icon and DoDestroy destroys it. The replay and home handlers close this panel first and
 * only touch the cached scene inside the close callback, so Open must have run before either
 * button is pressed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using XFramework;
using DG.Tweening;
using com.alrolia.magicsdk;

/// <summary>
/// The panel is bound to the "over_panel" name given to the base constructor. Every widget field
/// stays null until DoStart has run.
/// </summary>
public class OverPanel:CPanel{

    /// <summary>
    /// Both score groups are switched off in DoStart and again on each Open.
    /// </summary>
    private GameObject _newRecord_obj;
    private GameObject _gameOver_obj;
    private Text _text_recordScore;
    private Text _text_normalScore;
    private Text _text_title;
    private Text _text_checkPointTip;

    private Text _text_bestScore;
    private Text _text_best;

    private Image _image_sound_btn;

    private Image _image_music_btn;

    private Image _image_replay_btn;

    private Image _image_home_btn;

    private Image _image_rate_btn;

    /// <summary>
    /// These four sprites are fetched once in DoStart. An on sprite means the matching volume is
    /// above zero.
    /// </summary>
    private Sprite _sound_on;

    private Sprite _sound_off;

    private Sprite _music_on;

    private Sprite _music_off;

    /// <summary>
    /// 游戏内道具兑换的图标底部的mask
    /// </summary>
    private RectTransform _icon_position;
    /// <summary>
    /// Built lazily in Open and rebuilt after its isDestroyed flag is set. Every use checks null
    /// and isDestroyed first.
    /// </summary>
    private ItemIconComponent _itemIcon;

    /// <summary>
    /// Refreshed on each Open. The as cast leaves it null when the current scene is of another
    /// type.
    /// </summary>
    private GamingScene _currentGamingScene;

    public OverPanel()
        : base("over_panel")
    { }

    public override void DoStart()
    {
        base.DoStart();

        // Atlas lookups happen only here, so later toggles just swap sprite references.
        _sound_on = WEntry.instance.GetLogic<GameAtlasPool>().GetSprite(EAtlasType.Game_Atlas, "btn_sound_medium");
        _sound_off = WEntry.instance.GetLogic<GameAtlasPool>().GetSprite(EAtlasType.Game_Atlas, "btn_sound_off_medium");
        _music_on = WEntry.instance.GetLogic<GameAtlasPool>().GetSprite(EAtlasType.Game_Atlas, "btn_music_medium");
        _music_off = WEntry.instance.GetLogic<GameAtlasPool>().GetSprite(EAtlasType.Game_Atlas, "btn_music_off_medium");

        _newRecord_obj = GetComponentInNode<RectTransform>("NewRecordScore").gameObject;
        _gameOver_obj = GetComponentInNode<RectTransform>("GameOverScore").gameObject;
        _newRecord_obj.SetActive(false);
        _gameOver_obj.SetActive(false);

        _text_normalScore = GetComponentInNode<Text>("Text_normalscore");
        _text_recordScore = GetComponentInNode<Text>("Text_recordscore");
        _text_bestScore = GetComponentInNode<Text>("Text_Best_over");
        _text_best = GetComponentInNode<Text>("Text_BestTitle_over");
        _text_checkPointTip = GetComponentInNode<Text>("CheckPointTip");
        _text_title = GetComponentInNode<Text>("Text_title_over");
        _image_home_btn = GetComponentInNode<Image>("Button_home_over");
        _image_replay_btn = GetComponentInNode<Image>("Button_replay_over");
        _image_sound_btn = GetComponentInNode<Image>("Button_sound_over");
        _image_music_btn = GetComponentInNode<Image>("Button_music_over");
        _image_rate_btn = GetComponentInNode<Image>("Button_rate_over");


        _icon_position = GetComponentInNode<RectTransform>("IconPosition");

        // The buttons are found through their Image, so each of these nodes must also carry a
        // Button component.
        _image_replay_btn.GetComponent<Button>().onClick.AddListener(OnReplayAction);
        _image_home_btn.GetComponent<Button>().onClick.AddListener(OnHomeAction);
        _image_sound_btn.GetComponent<Button>().onClick.AddListener(OnSoundAction);
        _image_music_btn.GetComponent<Button>().onClick.AddListener(OnMusicAction);
        _image_rate_btn.GetComponent<Button>().onClick.AddListener(OnRateAction);
    }

    public override void UpdateLanguage(SystemLanguage currentLanguage)
    {
        base.UpdateLanguage(currentLanguage);
        // Appends a colon and a space to the localized label, so a translated word W is shown as
        // "W: ".
        _text_best.text = WTools.GetLanguageText(104001, currentLanguage) + ": ";
    }

    public override void Open(bool direct = false, params object[] args)
    {
        // Syncs the toggles with the current volumes before the panel shows, in case they changed
        // elsewhere.
        if (WEntry.instance.GetManager<WAudioManager>().music_volume > 0f)
        {
            _image_music_btn.sprite = _music_on;
        }
        else
        {
            _image_music_btn.sprite = _music_off;
        }

        if (WEntry.instance.GetManager<WAudioManager>().effect_volume > 0f)
        {
            _image_sound_btn.sprite = _sound_on;
        }
        else
        {
            _image_sound_btn.sprite = _sound_off;
        }



        _currentGamingScene = WEntry.instance.GetManager<GameSceneManager>().currentScene as GamingScene;

        // Clears any tip left over from the previous showing.
        _text_checkPointTip.text = string.Empty;

        _newRecord_obj.SetActive(false);
        _gameOver_obj.SetActive(false);

        //未开启道具功能则不用去请求道具数据
        if (DataSingleton.Instance.IsNeed2ShowIcon())
        {
            // Reuses the existing icon unless it was never built or has been destroyed, for
            // example by DoDestroy.
            if (_itemIcon == null || _itemIcon.isDestroyed)
            {
                _itemIcon = new ItemIconComponent(GetComponentInNode<RectTransform>(prefabName), _icon_position, IconType.overIcon);
            }

            //游戏内的Icon没有展示过则请求并展示
            DataRecord.ShowIconTrack++;
            _itemIcon.ShowOtherGameIcon(MagicSDKUtil.GetInfo2OverIcon());
        }

        // base.Open runs last, after every widget has been set up.
        base.Open(direct, args);
    }

    protected override void Opened()
    {
        base.Opened();
    }

    public override void Close(bool direct = false)
    {
        // Hides rather than destroys, so the same icon can be reused on the next Open.
        if (_itemIcon != null && !_itemIcon.isDestroyed)
        {
            _itemIcon.HideIcon();
        }

        base.Close(direct);
    }

    public override void DoDestroy()
    {
        if (_itemIcon != null && !_itemIcon.isDestroyed)
        {
            _itemIcon.DoDestroy();
        }

        base.DoDestroy();
    }



    protected override void OnPressBack()
    {
        base.OnPressBack();
        // After base handling, a back press behaves exactly like the home button.
        OnHomeAction();
    }

    public void OnReplayAction()
    {
        // The steps run strictly in order: this panel closes, then GamePanel opens in the close
        // callback, and the game restarts only in GamePanel's open callback.
        WEntry.instance.GetManager<GameUIManager>().ClosePanel(GetType(), false, (WPanel obj) =>
        {
            WEntry.instance.GetManager<GameUIManager>().OpenPanel<GamePanel>(false, (WPanel a) =>
            {
                _currentGamingScene.RestartGame();
            });
        });
    }


    public void OnHomeAction()
    {
        WEntry.instance.GetManager<GameUIManager>().ClosePanel(GetType(), false, (WPanel panel) =>
        {
            // Returns to the stage panel only after this panel has finished closing.
            _currentGamingScene.BackToStagePanel();
        });

    }


    public void OnSoundAction()
    {
        // The click sound plays before the volume changes. Any positive volume, such as 0.4,
        // counts as on and becomes 0, while 0 becomes 1.
        WEntry.instance.GetManager<WAudioManager>().Play(10003);
        if (WEntry.instance.GetManager<WAudioManager>().effect_volume > 0f)
        {
            _image_sound_btn.sprite = _sound_off;
            WEntry.instance.GetManager<WAudioManager>().effect_volume = 0f;
        }
        else
        {
            _image_sound_btn.sprite = _sound_on;
            WEntry.instance.GetManager<WAudioManager>().effect_volume = 1f;
        }
    }

    public void OnMusicAction()
    {
        // Same toggle rule as the sound button, applied to music volume.
        WEntry.instance.GetManager<WAudioManager>().Play(10003);
        if (WEntry.instance.GetManager<WAudioManager>().music_volume > 0f)
        {
            _image_music_btn.sprite = _music_off;
            WEntry.instance.GetManager<WAudioManager>().music_volume = 0f;
        }
        else
        {
            _image_music_btn.sprite = _music_on;
            WEntry.instance.GetManager<WAudioManager>().music_volume = 1f;
        }
    }

    public void OnRateAction()
    {
        WEntry.instance.GetManager<WAudioManager>().Play(10003);
        WEntry.instance.GetManager<GameUIManager>().OpenPanel<RatePanel>();
    }

    /// <summary>
    /// Expects at least three strings: elements 0 and 1 fill the first two TipsPanelArgs arguments
    /// and element 2 labels the single button. A shorter array throws IndexOutOfRangeException.
    /// </summary>
    void UnLockTips(string[] stringTexts)
    {
        TipsPanelArgs taPanelArgs = new TipsPanelArgs(stringTexts[0], stringTexts[1], new string[] { stringTexts[2] }, new Action[] { () =>
        {
            // The button's action closes this panel, then enters WLoadingState with the main scene
            // loader and the home level. HomePanel opens from the loading completion callback.
            WEntry.instance.GetManager<GameUIManager>().ClosePanel<OverPanel>(false, (WPanel panel) =>
            {
                LoadingStateArgs loadingStateArgs = new LoadingStateArgs(WEntry.instance.GetLogic<MainSceneLoader>(), new object[] { WEntry.instance.GetLogic<MainScene>(), EnumLevel.HomeLevel }, typeof(GamingState), null, (bool obj) =>
                {
                    WEntry.instance.GetManager<GameUIManager>().OpenPanel<HomePanel>(false, null);
                });
                WEntry.instance.gameMachine.Enter<WLoadingState>(loadingStateArgs);
            });
        } });
        taPanelArgs.cen_btn_size = new Vector2(400, 95);
        WEntry.instance.GetManager<GameUIManager>().OpenPanel<TipsPanel>(false, null, taPanelArgs);
    }


    /// <summary>
    /// 展示道具的Icon
    /// </summary>
    public void ShowIcon()
    {
        // Showing also needs the feature flag, whereas HideIcon below does not, so hiding still
        // works after the feature is turned off.
        if (DataSingleton.Instance.IsNeed2ShowIcon() && _itemIcon != null && !_itemIcon.isDestroyed)
        {
            _itemIcon.ShowIcon();
        }
    }

    /// <summary>
    /// 隐藏道具的Icon
    /// </summary>
    public void HideIcon()
    {
        if (_itemIcon != null && !_itemIcon.isDestroyed)
        {
            _itemIcon.HideIcon();
        }
    }
}
