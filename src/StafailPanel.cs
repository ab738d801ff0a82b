/*
 * Drives the stage-failed screen. It reuses the game-over panel's sound, music, home and rate
 * controls and adds replay, next-stage and shop buttons plus a live coin count. DoStart subscribes
 * OnUpdateCoins to DataSingleton's coin event, and DoDestroy removes that subscription. Open looks
 * up the current stage's sortIndex in the level sheet. When
 * MyTools.Easy2Compare2UnlockStageCount(sortIndex + 1) is negative, the next button becomes a skip
 * costing 100 coins. OnNextAction repeats that check, charges the coins and raises
 * UnlockStageCount, then either starts the next stage or falls back to ChallengePanel. Opened may
 * push a rate panel on top.
 */
using System;
using System.Linq;
using UnityEngine.UI;
using XFramework;
using UnityEngine;
using DG.Tweening;
using com.alrolia.magicsdk;

public class StafailPanel : CPanel
{
    private Text _text_title;

    private Image _image_sound_btn;

    private Image _image_music_btn;

    private Image _image_home_btn;

    private Image _image_rate_btn;

    private Sprite _sound_on;

    private Sprite _sound_off;

    private Sprite _music_on;

    private Sprite _music_off;

    private Button _replay_btn;

    private Text _replay_text;

    private Button _next_btn;

    private Text _next_text;

    /// <summary>
    /// Visible only while moving to the next stage costs coins.
    /// </summary>
    private Text _skipCost_Text;

    private Text _text_coins;

    private Button _btn_openshop;

    /// <summary>
    /// 游戏内道具兑换的图标底部的mask
    /// </summary>
    private RectTransform _icon_position;
    private ItemIconComponent _itemIcon;

    /// <summary>
    /// Cached on each Open and read by every scene-changing handler.
    /// </summary>
    private GamingScene _currentGamingScene;

    public StafailPanel()
        : base("stafail_panel")
    {
    }

    public override void DoStart()
    {
        base.DoStart();

        _sound_on = WEntry.instance.GetLogic<GameAtlasPool>().GetSprite(EAtlasType.Game_Atlas, "btn_sound_medium");
        _sound_off = WEntry.instance.GetLogic<GameAtlasPool>().GetSprite(EAtlasType.Game_Atlas, "btn_sound_off_medium");
        _music_on = WEntry.instance.GetLogic<GameAtlasPool>().GetSprite(EAtlasType.Game_Atlas, "btn_music_medium");
        _music_off = WEntry.instance.GetLogic<GameAtlasPool>().GetSprite(EAtlasType.Game_Atlas, "btn_music_off_medium");

        _image_home_btn = GetComponentInNode<Image>("Button_home_over");
        _image_sound_btn = GetComponentInNode<Image>("Button_sound_over");
        _image_music_btn = GetComponentInNode<Image>("Button_music_over");
        _image_rate_btn = GetComponentInNode<Image>("Button_rate_over");
        _image_home_btn.GetComponent<Button>().onClick.AddListener(OnHomeAction);
        _image_sound_btn.GetComponent<Button>().onClick.AddListener(OnSoundAction);
        _image_music_btn.GetComponent<Button>().onClick.AddListener(OnMusicAction);
        _image_rate_btn.GetComponent<Button>().onClick.AddListener(OnRateAction);

        _text_title = GetComponentInNode<Text>("Text_title");

        _replay_btn = GetComponentInNode<Button>("Button_replay_over");
        _replay_text = GetComponentInNode<Text>("Text_replay_over");
        _next_btn = GetComponentInNode<Button>("Button_next_over");
        _next_text = GetComponentInNode<Text>("Text_next_over");
        _skipCost_Text = GetComponentInNode<Text>("Text_skipcost");
        // Stays hidden until Open decides a skip is needed.
        _skipCost_Text.gameObject.SetActive(false);
        _text_coins = GetComponentInNode<Text>("Text_coins");
        _btn_openshop = GetComponentInNode<Button>("Button_openshop");

        _icon_position = GetComponentInNode<RectTransform>("IconPosition");

        _btn_openshop.onClick.AddListener(OnOpenShop);
        _replay_btn.onClick.AddListener(OnReplayAction);
        _next_btn.onClick.AddListener(OnNextAction);

        // Subscribed once here and removed in DoDestroy, so the coin label follows changes while
        // the panel exists.
        DataSingleton.Instance.onUpdateCoinText += OnUpdateCoins;
    }
    public override void UpdateLanguage(SystemLanguage currentLanguage)
    {
        base.UpdateLanguage(currentLanguage);
        // Only the replay label is relocalized here. The next label and the title are set in Open.
        _replay_text.text = WTools.GetLanguageText(106005, currentLanguage);
    }

    public override void Open(bool direct = false, params object[] args)
    {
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
        // Turns the stage key into its sortIndex. With sortIndex 4, the check below is made for 5.
        int currentKey = WEntry.instance.GetLogic<WSheetDataPool>().GetSheet<LevelInfoSheetData>(string.Empty).GetRowData(_currentGamingScene.blockMgr.key).sortIndex;
        // A negative result puts the next button into skip mode: it shows the cost of 100,
        // switches the label and moves the label 50 units left.
        if (MyTools.Easy2Compare2UnlockStageCount(currentKey + 1) < 0)
        {
            _skipCost_Text.text = "" + 100;
            _skipCost_Text.gameObject.SetActive(true);
            _next_text.text = WTools.GetLanguageText(106010);
            _next_text.GetComponent<RectTransform>().anchoredPosition = new Vector2(-50, _next_text.GetComponent<RectTransform>().anchoredPosition.y);
        }
        else
        {
            _skipCost_Text.gameObject.SetActive(false);
            _next_text.text = WTools.GetLanguageText(100004);
            // Resets the x offset to 0, because an earlier Open may have shifted the same label.
            _next_text.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, _next_text.GetComponent<RectTransform>().anchoredPosition.y);
        }
        _text_title.text = WTools.GetLanguageText(106009);
        // Seeds the label from the stored coins. Later changes arrive through OnUpdateCoins.
        _text_coins.text = DataSingleton.Instance.GameCoin.ToString();
        base.Open(direct, args);
    }

    protected override void Opened()
    {
        base.Opened();
        //检测弹分享评论面板;
        bool isStarRate;
        // ShowRateBoard receives the stage-play counter and whether a board was already shown or a
        // rating already given. Through isStarRate it reports which rate panel variant to open.
        if (MagicSDKUtil.ShowRateBoard(DataRecord.PlayStageTrack, DataRecord.IsShowRateBoard == 1 || DataRecord.IsRate, out isStarRate))
        {
            if (isStarRate)
            {
                WEntry.instance.GetManager<GameUIManager>().OpenPanel<StarRatePanel>();//分享再评分
            }
            else
            {
                WEntry.instance.GetManager<GameUIManager>().OpenPanel<RatePanel>();//直接评分
            }
            // Marks the board as shown, so the second argument is true from then on.
            DataRecord.IsShowRateBoard = 1;
        }
        // This sound plays after any rate panel has been requested.
        WEntry.instance.GetManager<WAudioManager>().Play(10006);
    }

    public override void Close(bool direct = false)
    {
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

        // Unsubscribes so DataSingleton stops calling into this panel after it is destroyed.
        DataSingleton.Instance.onUpdateCoinText -= OnUpdateCoins;

        base.DoDestroy();
    }

    private void OnUpdateCoins(int coins)
    {
        // Guards against the event firing before DoStart has found the label.
        if (_text_coins != null)
        {
            _text_coins.text = coins.ToString();
        }
    }

    void OnReplayAction()
    {
        // Closing, opening GamePanel, restarting and sending the message each wait for the
        // previous callback. The message is sent only when a blockMgr exists.
        WEntry.instance.GetManager<GameUIManager>().ClosePanel(GetType(), false, (WPanel obj) =>
        {
            WEntry.instance.GetManager<GameUIManager>().OpenPanel<GamePanel>(false, (WPanel a) =>
            {
                _currentGamingScene.RestartGame();
                if (_currentGamingScene.blockMgr != null)
                {
                    _currentGamingScene.blockMgr.RecieveMessageFromOthers((int)EnumMessageType.EnumMessageType_PauseGameTime, "3");//游戏重新开启倒时）
                }
            });
        });
    }

    void OnNextAction()
    {
        // Here key is the sortIndex, not the stage key, and the close callback below captures it.
        int key = WEntry.instance.GetLogic<WSheetDataPool>().GetSheet<LevelInfoSheetData>(string.Empty).GetRowData(_currentGamingScene.blockMgr.key).sortIndex;
        if (MyTools.Easy2Compare2UnlockStageCount(key + 1) < 0)
        {
            // If CostCoins returns false, the handler returns early and this panel stays open.
            if (DataSingleton.Instance.CostCoins(100))
            {
                MagicSDKUtil.MagicOnEvent("Skip_Level", _currentGamingScene.blockMgr.key.ToString());
                // The count goes up before the close callback runs, so the key + 1 >
                // UnlockStageCount check there sees the new value.
                DataRecord.UnlockStageCount++;
            }
            else { return; }
        }

        WEntry.instance.GetManager<GameUIManager>().ClosePanel(GetType(), false, (WPanel obj) =>
        {
            // -1 means no next stage was chosen. It stays -1 if blockMgr is null or key lies
            // outside 1 to Count - 1, and ChallengePanel opens instead.
            int _key = -1;
            if (_currentGamingScene.blockMgr != null)
            {
                if (key > 0 && key < DataSingleton.Instance.levelInfoDataList.Count)
                {
                    // With key 3 and UnlockStageCount 3, 4 > 3 holds, so ChallengePanel opens
                    // instead of a new stage.
                    if (key + 1 > DataRecord.UnlockStageCount)
                    {
                        WEntry.instance.GetManager<GameUIManager>().OpenPanel<ChallengePanel>();
                        return;
                    }
                    // Indexes levelInfoDataList by the sortIndex itself, so key 3 reads element 3.
                    // That entry's key becomes the stage to start.
                    _key = DataSingleton.Instance.levelInfoDataList[key].key;
                }
            }
            if (_key == -1)
            {
                WEntry.instance.GetManager<GameUIManager>().OpenPanel<ChallengePanel>();
                return;
            }
            // The stage starts before GamePanel opens.
            _currentGamingScene.StartGame(BlockMgrType.stageBlockMgr, _key);
            WEntry.instance.GetManager<GameUIManager>().OpenPanel<GamePanel>();
        });
    }

    void OnOpenShop()
    {
        // Opens the shop on top of this panel without closing it.
        WEntry.instance.GetManager<GameUIManager>().OpenPanel<ShopPanel>();
    }


    void OnHomeAction()
    {
        WEntry.instance.GetManager<GameUIManager>().ClosePanel(GetType(), false, (WPanel panel) =>
        {
            // Returns to the stage panel only after this panel has closed.
            _currentGamingScene.BackToStagePanel();
        });
    }



    void OnSoundAction()
    {
        // The click sound plays first. Any positive effect volume becomes 0, and 0 becomes 1.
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

    void OnMusicAction()
    {
        // Music uses the same toggle: a positive volume becomes 0, and 0 becomes 1.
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

    void OnRateAction()
    {
        WEntry.instance.GetManager<WAudioManager>().Play(10003);
        WEntry.instance.GetManager<GameUIManager>().OpenPanel<RatePanel>();
    }

    /// <summary>
    /// 展示道具的Icon
    /// </summary>
    public void ShowIcon()
    {
        // Showing needs the feature flag as well, while HideIcon only checks that the icon exists
        // and is alive.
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
