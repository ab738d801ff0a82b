/*
 * Shows the stage-complete screen. Open reads an int[] from args[0]: element 1 picks the title,
 * the crown and how many stars appear (1 to 3), and element 2 decides whether a coin reward is
 * granted. Opened may open a rating panel and then runs Deal2ShowDiamondReward. That method
 * reveals the stars through timed callbacks whose handles are kept in _callback, so Close can
 * cancel them. DoUpdate counts the coin label up. Replay, next and home close the panel and then
 * act on the GamingScene captured at Open. The coin-text event is subscribed in DoStart and
 * removed in DoDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using XFramework;

public class StapassPanel : CPanel
{
    Text _text_title;
    Image _image_sound_btn;
    Image _image_music_btn;
    Image _image_home_btn;
    Image _image_replay_btn;

    Sprite _sound_on;
    Sprite _sound_off;

    Sprite _music_on;
    Sprite _music_off;

    /// <summary>
    /// Three star images; the reward sequence turns them on and Closed hides them all again.
    /// </summary>
    Image[] _img_stars = new Image[3];

    Image _img_crown;
    Button _replay_btn;
    Button _next_btn;

    Image _img_bubble;
    Image _img_bubDiamond;
    Text _text_diaReward;
    Text _text_coins;

    Button _btn_openshop;

    RectTransform _icon_position;

    /// <summary>
    /// Every use checks both null and isDestroyed before calling into the icon.
    /// </summary>
    ItemIconComponent _itemIcon;

    GamingScene _currentGamingScene;

    /// <summary>
    /// Array from Open's first argument; read by the title selection and by the reward sequence.
    /// </summary>
    int[] _openArgs;

    /// <summary>
    /// Handles from WCallBackManager for the delayed star reveals. Close removes every slot so
    /// pending reveals do not fire after closing.
    /// </summary>
    uint[] _callback = new uint[5];

    /// <summary>
    /// _lastDimondCount is the coin value currently shown during the count-up. _addDimondCounter
    /// holds the increments still to show, or -1 when idle.
    /// </summary>
    int _lastDimondCount = 0;
    int _addDimondCounter = -1;
    public StapassPanel() : base("stapass_panel") { }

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
        _image_replay_btn = GetComponentInNode<Image>("Button_replay_over");

        _image_home_btn.GetComponent<Button>().onClick.AddListener(OnHomeAction);
        _image_sound_btn.GetComponent<Button>().onClick.AddListener(OnSoundAction);
        _image_music_btn.GetComponent<Button>().onClick.AddListener(OnMusicAction);

        _text_title = GetComponentInNode<Text>("Text_title");
        _replay_btn = GetComponentInNode<Button>("Button_replay_over");
        _next_btn = GetComponentInNode<Button>("Button_next_over");

        _img_crown = GetComponentInNode<Image>("Image_crown");

        //变更粒子的位置
        var tf = _img_crown.GetComponentInChildren<ParticleSystem>().transform;
        if (tf != null)
        {
            // The x position is kept, y is raised by 10, and z is pinned at 13.5.
            tf.position = new Vector3(tf.position.x, tf.position.y + 10f, 13.5f);
        }

        _img_bubble = GetComponentInNode<Image>("Image_bubble");
        _img_bubDiamond = GetComponentInNode<Image>("Image_bubDiamond");
        _text_diaReward = GetComponentInNode<Text>("Text_diamond");

        _text_coins = GetComponentInNode<Text>("Text_coins");

        _btn_openshop = GetComponentInNode<Button>("Button_openshop");

        _img_stars[0] = GetComponentInNode<Image>("Image_star1");
        _img_stars[1] = GetComponentInNode<Image>("Image_star2");
        _img_stars[2] = GetComponentInNode<Image>("Image_star3");

        _icon_position = GetComponentInNode<RectTransform>("IconPosition");

       
        _btn_openshop.onClick.AddListener(OnOpenShop);
        _replay_btn.onClick.AddListener(OnReplayAction);
        _next_btn.onClick.AddListener(OnNextAction);

        // Subscribed once here; DoDestroy removes the handler so the singleton stops calling this
        // panel once it is destroyed.
        XSingleton<DataSingleton>.Instance.onUpdateCoinText += OnUpdateCoins;
    }

    public override void UpdateLanguage(SystemLanguage currentLanguage)
    {
        base.UpdateLanguage(currentLanguage);

        _next_btn.GetComponentInChildren<Text>().text = WTools.GetLanguageText(100004, currentLanguage);
    }

    public override void Open(bool direct = false, params object[] args)
    {
        if (args != null && args.Length > 0)
        {
            // A non-int[] argument becomes null. With no arguments, the array from the previous
            // open is kept.
            _openArgs = args[0] as int[];
        }

        if (WEntry.instance.GetManager<WAudioManager>().music_volume > 0)
        {
            _image_music_btn.sprite = _music_on;
        }
        else
        {
            _image_music_btn.sprite = _music_off;

        }

        if (WEntry.instance.GetManager<WAudioManager>().effect_volume > 0)
        {
            _image_sound_btn.sprite = _sound_on;
        }
        else
        {
            _image_sound_btn.sprite = _sound_off;
        }

        _currentGamingScene = WEntry.instance.GetManager<GameSceneManager>().currentScene as GamingScene;

        _text_coins.text = XSingleton<DataSingleton>.Instance.GameCoin.ToString();
        // The label reads "+5", which matches the 5 coins added in the three-star branch.
        _text_diaReward.text = "+" + 5;

        // The bubble starts hidden; the reward sequence decides whether to show it.
        _img_bubble.gameObject.SetActive(false);

        if (_openArgs != null)
        {
            // The title is left unchanged when element 1 is not 1, 2 or 3.
            if (_openArgs[1] == 1)
            {
                _text_title.text = WTools.GetLanguageText(106006);
            }
            else if (_openArgs[1] == 2)
            {
                _text_title.text = WTools.GetLanguageText(106007);
            }
            else if (_openArgs[1] == 3)
            {
                _text_title.text = WTools.GetLanguageText(106008);
            }
        }

        // The base open runs last, after all display state is prepared.
        base.Open(direct, args);
    }

    protected override void Opened()
    {
        base.Opened();

        bool isNatieve;
        // The second argument is true once the board has been shown or the player has rated. On
        // true, the out flag chooses between StarRatePanel and RatePanel.
        if (MagicSDKUtil.ShowRateBoard(DataRecord.PlayStageTrack, (DataRecord.IsShowRateBoard == 1 || DataRecord.IsRate), out isNatieve))
        {
            if (isNatieve)
            {
                WEntry.instance.GetManager<GameUIManager>().OpenPanel<StarRatePanel>();
            }
            else
            {
                WEntry.instance.GetManager<GameUIManager>().OpenPanel<RatePanel>();
            }

            // Recording this makes later calls pass true for the already-shown argument.
            DataRecord.IsShowRateBoard = 1;
        }

        _addDimondCounter = -1;
        Deal2ShowDiamondReward();
    }

    public override void Close(bool direct = false)
    {
        if (_itemIcon != null && !_itemIcon.isDestroyed)
        {
            _itemIcon.HideIcon();
        }

        // Cancelling the stored handles stops delayed star reveals and the coin grant from running
        // after close.
        for (int i = 0; i < _callback.Length; i++)
        {
            WEntry.instance.GetManager<WCallBackManager>().RemoveCallBack(_callback[i]);
        }

        _addDimondCounter = -1;
        base.Close(direct);
    }

    protected override void Closed()
    {
        // Stars are hidden after closing so the next sequence starts with none visible.
        for (int i = 0; i < _img_stars.Length; i++)
        {
            _img_stars[i].gameObject.SetActive(false);
        }
        base.Closed();
    }

    public override void DoUpdate()
    {
        base.DoUpdate();

        if (_addDimondCounter > 0)
        {
            // The counter moves on every fifth frame. Example: coins at 100 with 5 to add show 101
            // through 105 over about 25 frames.
            if (Time.frameCount % 5 == 0)
            {
                _addDimondCounter -= 1;
                _lastDimondCount += 1;
                _text_coins.text = _lastDimondCount.ToString();

                if (_addDimondCounter <= 0)
                {
                    _addDimondCounter = -1;
                }
            }

        }

    }

    public override void DoDestroy()
    {
        if (_itemIcon != null && !_itemIcon.isDestroyed)
        {
            _itemIcon.DoDestroy();
        }

        XSingleton<DataSingleton>.Instance.onUpdateCoinText -= OnUpdateCoins;
        base.DoDestroy();
    }

    /// <summary>
    /// Shows the coin total pushed by the singleton's event.
    /// </summary>
    void OnUpdateCoins(int coins)
    {
        if (_text_coins != null)
        {
            _text_coins.text = coins.ToString();
        }
    }

    /// <summary>
    /// The restart runs in GamePanel's open callback, after this panel has closed, on the scene
    /// captured at Open.
    /// </summary>
    public void OnReplayAction()
    {
        WEntry.instance.GetManager<GameUIManager>().ClosePanel(GetType(), false, (WPanel obj) =>
        {
            WEntry.instance.GetManager<GameUIManager>().OpenPanel<GamePanel>(false, (a) =>
            {
                _currentGamingScene.RestartGame();
                if (_currentGamingScene.blockMgr != null)
                {
                    _currentGamingScene.blockMgr.RecieveMessageFromOthers(EMessageType.Stage_UI, "3");
                }
            });
        });
    }

    public void OnNextAction()
    {
        WEntry.instance.GetManager<GameUIManager>().ClosePanel(GetType(), false, (WPanel obj) =>
        {
            int key = -1;
            if (_currentGamingScene.blockMgr != null)
            {
                // sortIndex of the level just played is used directly as an index into
                // levelInfoDataList to pick the next level.
                int myKey = WEntry.instance.GetLogic<WSheetDataPool>().GetSheet<LevelInfoSheetData>("").GetRowData(_currentGamingScene.blockMgr.key).sortIndex;
                // A sortIndex of 0 or one at or past the list count leaves key at -1, which leads
                // to ChallengePanel.
                if (myKey > 0 && myKey < XSingleton<DataSingleton>.Instance.levelInfoDataList.Count)
                {
                    // Example: sortIndex 4 with UnlockStageCount 4 gives 5 > 4, so ChallengePanel
                    // opens. With UnlockStageCount 5, the key comes from levelInfoDataList[4].
                    if (myKey + 1 > DataRecord.UnlockStageCount)
                    {
                        WEntry.instance.GetManager<GameUIManager>().OpenPanel<ChallengePanel>();
                        // This return leaves only the close callback, so the next stage is not
                        // started.
                        return;
                    }
                    key = XSingleton<DataSingleton>.Instance.levelInfoDataList[myKey].key;
                }
            }

            if (key == -1)
            {
                WEntry.instance.GetManager<GameUIManager>().OpenPanel<ChallengePanel>();
                return;
            }

            // The next level is started before GamePanel opens.
            _currentGamingScene.StartGame(BlockMgrType.stageBlockMgr, key);
            WEntry.instance.GetManager<GameUIManager>().OpenPanel<GamePanel>();
        });


    }

    void OnOpenShop()
    {
        WEntry.instance.GetManager<GameUIManager>().OpenPanel<ShopPanel>();
    }

    public void OnHomeAction()
    {
        WEntry.instance.GetManager<GameUIManager>().ClosePanel(GetType(), false, (panel) =>
        {
            _currentGamingScene.BackToStagePanel();
        });
    }

    public void OnSoundAction()
    {
        WEntry.instance.GetManager<WAudioManager>().Play(10003);
        if (WEntry.instance.GetManager<WAudioManager>().effect_volume > 0)
        {
            _image_sound_btn.sprite = _sound_off;
            WEntry.instance.GetManager<WAudioManager>().effect_volume = 0;
        }
        else
        {
            _image_sound_btn.sprite = _sound_on;
            WEntry.instance.GetManager<WAudioManager>().effect_volume = 1;
        }
    }

    public void OnMusicAction()
    {
        WEntry.instance.GetManager<WAudioManager>().Play(10003);
        if (WEntry.instance.GetManager<WAudioManager>().music_volume > 0)
        {
            _image_music_btn.sprite = _music_off;
            WEntry.instance.GetManager<WAudioManager>().music_volume = 0;
        }
        else
        {
            _image_music_btn.sprite = _music_on;

            WEntry.instance.GetManager<WAudioManager>().music_volume = 1;
        }
    }

    public void ShowIcon()
    {
        // The icon is shown only when the singleton reports it is needed and the icon still
        // exists.
        if (XSingleton<DataSingleton>.Instance.IsNeed2ShowIcon())
        {
            if (_itemIcon != null && !_itemIcon.isDestroyed)
            {
                _itemIcon.ShowIcon();
            }
        }
    }

    public void HideIcon()
    {
        if (_itemIcon != null && !_itemIcon.isDestroyed)
        {
            _itemIcon.HideIcon();
        }
    }

    void Deal2ShowDiamondReward()
    {
        // Input stays disabled until each tier's sequence ends: immediately for tier 1, after 0.4
        // s for tier 2 and after 1.2 s for tier 3.
        canvasGroup.interactable = false;

        // Default bubble sprites; the three-star branch with the reward flag swaps in the _1
        // variants.
        _img_bubble.sprite = WEntry.instance.GetLogic<GameAtlasPool>().GetSprite(EAtlasType.Game_Atlas, "img_bubble_2");
        _img_bubDiamond.sprite = WEntry.instance.GetLogic<GameAtlasPool>().GetSprite(EAtlasType.Game_Atlas, "img_diamond_2");

        // The effect is parented under the panel, moved onto Unity's built-in UI layer 5 along
        // with its children, and registered with the scene.
        var effObj = new WEffect(10003, null, null);
        effObj.transform.SetParent(gameobject.transform);
        effObj.transform.localScale = Vector3.one;
        effObj.transform.localPosition = Vector3.forward * 1f;
        WTools.SetLayer(effObj.transform.gameObject, 5, true);
        _currentGamingScene.AddEffect(effObj);

        // The sequence runs only when the array has exactly three elements.
        if (_openArgs != null && _openArgs.Length == 3)
        {
            switch (_openArgs[1])
            {
                case 1:
                    {
                        _img_bubble.gameObject.SetActive(true);
                        WEntry.instance.GetManager<WAudioManager>().Play(10006);
                        _img_crown.sprite = WEntry.instance.GetLogic<GameAtlasPool>().GetSprite(EAtlasType.Game_Atlas, "crown_copper");
                        _img_stars[0].gameObject.SetActive(true);
                        WEntry.instance.GetManager<WAudioManager>().Play(10013);
                        canvasGroup.interactable = true;
                    }
                    break;
                case 2:
                    {
                        _img_bubble.gameObject.SetActive(true);
                        WEntry.instance.GetManager<WAudioManager>().Play(10006);
                        _img_crown.sprite = WEntry.instance.GetLogic<GameAtlasPool>().GetSprite(EAtlasType.Game_Atlas, "crown_silver");
                        _img_stars[0].gameObject.SetActive(true);
                        WEntry.instance.GetManager<WAudioManager>().Play(10013);
                        // The second star appears 0.4 s later, and its handle is stored so Close
                        // can cancel it.
                        _callback[0] = WEntry.instance.GetManager<WCallBackManager>().AddCallBack(0.4f, (args) =>
                        {
                            _img_stars[1].gameObject.SetActive(true);
                            WEntry.instance.GetManager<WAudioManager>().Play(10013);
                            canvasGroup.interactable = true;
                        });
                    }
                    break;
                case 3:
                    {
                        WEntry.instance.GetManager<WAudioManager>().Play(10007);
                        // The bubble appears only when element 2 is 1; otherwise it stays hidden.
                        if (_openArgs[2] == 1)
                        {
                            _img_bubble.gameObject.SetActive(true);
                            _img_bubDiamond.sprite = WEntry.instance.GetLogic<GameAtlasPool>().GetSprite(EAtlasType.Game_Atlas, "img_diamond_1");
                            _img_bubble.sprite = WEntry.instance.GetLogic<GameAtlasPool>().GetSprite(EAtlasType.Game_Atlas, "img_bubble_1");
                        }
                        else
                        {
                            _img_bubble.gameObject.SetActive(false);
                        }
                        _img_crown.sprite = WEntry.instance.GetLogic<GameAtlasPool>().GetSprite(EAtlasType.Game_Atlas, "crown_gold");
                        _img_stars[0].gameObject.SetActive(true);
                        WEntry.instance.GetManager<WAudioManager>().Play(10013);
                        // Stars two and three appear at 0.4 s and 0.8 s, and the coin step follows
                        // at 1.2 s.
                        _callback[0] = WEntry.instance.GetManager<WCallBackManager>().AddCallBack(0.4f, (args) =>
                        {
                            _img_stars[1].gameObject.SetActive(true);
                            WEntry.instance.GetManager<WAudioManager>().Play(10013);
                        });
                        _callback[1] = WEntry.instance.GetManager<WCallBackManager>().AddCallBack(0.8f, (args) =>
                        {
                            _img_stars[2].gameObject.SetActive(true);
                            WEntry.instance.GetManager<WAudioManager>().Play(10013);
                        });
                        _callback[2] = WEntry.instance.GetManager<WCallBackManager>().AddCallBack(1.2f, (args) =>
                        {
                            if (_openArgs[2] == 1)
                            {
                                WEntry.instance.GetManager<WAudioManager>().Play(10012);

                                // The old total is captured before adding 5, so DoUpdate counts
                                // the label up from it. Example: 100 is stored as 105 while the
                                // label steps from 100 to 105.
                                _lastDimondCount = XSingleton<DataSingleton>.Instance.GameCoin;
                                _addDimondCounter = 5;
                                XSingleton<DataSingleton>.Instance.GameCoin += 5;

                                _text_coins.text = _lastDimondCount.ToString();
                            }
                            canvasGroup.interactable = true;
                        });
                    }
                    break;
            }
        }
    }
}
