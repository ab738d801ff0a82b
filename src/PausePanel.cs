/*
 * Shows a pause overlay that freezes gameplay while it is open. DoStart binds the buttons and
 * loads the sound and music sprites once. Open makes the toggle icons match the audio manager's
 * current volumes, saves Time.timeScale and sets it to zero. Closed puts the saved scale back.
 * Continue, back-press, restart and home all close the panel; restart and home then act on the
 * current GamingScene from the close callback.
 */
using UnityEngine;
using UnityEngine.UI;

public class PausePanel : CPanel
{
    Button _button_continue;
    Button _button_restart;
    Button _button_music;
    Button _button_sound;
    Button _button_home;
    Text _text_pause;

    /// <summary>
    /// On/off sprite pairs are loaded once and swapped onto the child Image of the sound and music
    /// buttons.
    /// </summary>
    Sprite _sound_on;
    Sprite _sound_off;

    Sprite _music_on;
    Sprite _music_off;

    const float AnimTime = 1.5f;

    /// <summary>
    /// Holds the time scale captured in Open so Closed can restore it.
    /// </summary>
    private float _gameTimeScale;
    public PausePanel() : base("pause_panel")
    {
    }

    public override void DoStart()
    {
        base.DoStart();

        _sound_on = WEntry.instance.GetLogic<GameAtlasPool>().GetSprite(EAtlasType.Game_Atlas, "btn_sound_medium");
        _sound_off = WEntry.instance.GetLogic<GameAtlasPool>().GetSprite(EAtlasType.Game_Atlas, "btn_sound_off_medium");

        _music_on = WEntry.instance.GetLogic<GameAtlasPool>().GetSprite(EAtlasType.Game_Atlas, "btn_music_medium");
        _music_off = WEntry.instance.GetLogic<GameAtlasPool>().GetSprite(EAtlasType.Game_Atlas, "btn_music_off_medium");

        _button_continue = GetComponentInNode<Button>("Button_continue_pause");
        _button_restart = GetComponentInNode<Button>("Button_restart_pause");
        _button_music = GetComponentInNode<Button>("Button_music_pause");
        _button_sound = GetComponentInNode<Button>("Button_sound_pause");
        _button_home = GetComponentInNode<Button>("Button_home_pause");
        _text_pause = GetComponentInNode<Text>("Text_Pause");

        _button_continue.onClick.AddListener(OnContinue);
        _button_restart.onClick.AddListener(OnRestart);
        _button_music.onClick.AddListener(OnMusic);
        _button_sound.onClick.AddListener(OnSound);
        _button_home.onClick.AddListener(OnBackHome);
    }

    public override void UpdateLanguage(SystemLanguage currentLanguage)
    {
        base.UpdateLanguage(currentLanguage);

        // Each numeric id is looked up in the language table for the language passed in.
        _text_pause.text = WTools.GetLanguageText(103001, currentLanguage);
        _button_continue.GetComponentInChildren<Text>().text = WTools.GetLanguageText(103002, currentLanguage);
        _button_restart.GetComponentInChildren<Text>().text = WTools.GetLanguageText(103003, currentLanguage);
    }

    public override void Open(bool direct = false, params object[] args)
    {
        base.Open(direct, args);

        // Icons are refreshed on every open because the volumes can change elsewhere, for example
        // through the stage-pass panel's own toggles.
        if (WEntry.instance.GetManager<WAudioManager>().music_volume > 0)
        {
            _button_music.GetComponentInChildren<Image>().sprite = _music_on;
        }
        else
        {
            _button_music.GetComponentInChildren<Image>().sprite = _music_off;

        }

        if (WEntry.instance.GetManager<WAudioManager>().effect_volume > 0)
        {
            _button_sound.GetComponentInChildren<Image>().sprite = _sound_on;
        }
        else
        {
            _button_sound.GetComponentInChildren<Image>().sprite = _sound_off;
        }


        // The scale must be saved before it is zeroed; otherwise 0 would be saved and Closed would
        // leave the game frozen. Example: a scale of 1 is saved, set to 0, and restored to 1 on
        // close.
        _gameTimeScale = Time.timeScale;
        Time.timeScale = 0;
    }

    protected override void Closed()
    {
        Time.timeScale = _gameTimeScale;
        // After restoring, the field is reset to 1, so a later Closed without an Open restores
        // normal speed rather than a stale value.
        _gameTimeScale = 1f;
        base.Closed();
    }

    protected override void OnPressBack()
    {
        // The back key behaves like Continue: it plays the click sound and closes the panel.
        base.OnPressBack();
        OnContinue();
    }

    void OnContinue()
    {
        WEntry.instance.GetManager<WAudioManager>().Play(10003);

        WEntry.instance.GetManager<GameUIManager>().ClosePanel(GetType());
    }

    void OnRestart()
    {
        WEntry.instance.GetManager<WAudioManager>().Play(10003);

        // Restarting is deferred into the close callback, so it runs only once the panel has been
        // closed.
        WEntry.instance.GetManager<GameUIManager>().ClosePanel(GetType(), false, (WPanel obj) =>
        {
            GamingScene gamingScene = WEntry.instance.GetManager<GameSceneManager>().currentScene as GamingScene;
            // The as-cast yields null when the current scene is not a GamingScene, and then
            // nothing is restarted.
            if (gamingScene != null)
            {
                gamingScene.RestartGame();
                if (gamingScene.blockMgr != null)
                {
                    // The message is sent after RestartGame, and only when the scene has a block
                    // manager.
                    gamingScene.blockMgr.RecieveMessageFromOthers(EMessageType.Stage_UI, "2");
                }
            }
        });

    }

    void OnBackHome()
    {
        WEntry.instance.GetManager<WAudioManager>().Play(10003);

        WEntry.instance.GetManager<GameUIManager>().ClosePanel(GetType(), false, (WPanel obj) =>
        {
            var gamingScene = WEntry.instance.GetManager<GameSceneManager>().currentScene as GamingScene;
            gamingScene.BackToStagePanel();
        });

    }

    void OnSound()
    {
        WEntry.instance.GetManager<WAudioManager>().Play(10003);

        // Any positive volume counts as on. Turning sound on sets 1, not the earlier level, so 0.4
        // becomes 0 and then 1.
        if (WEntry.instance.GetManager<WAudioManager>().effect_volume > 0)
        {
            _button_sound.GetComponentInChildren<Image>().sprite = _sound_off;
            WEntry.instance.GetManager<WAudioManager>().effect_volume = 0;
        }
        else
        {
            _button_sound.GetComponentInChildren<Image>().sprite = _sound_on;
            WEntry.instance.GetManager<WAudioManager>().effect_volume = 1;
        }
    }

    void OnMusic()
    {
        WEntry.instance.GetManager<WAudioManager>().Play(10003);

        // Music toggles the same way as sound: a positive volume goes to 0, and 0 goes to 1.
        if (WEntry.instance.GetManager<WAudioManager>().music_volume > 0)
        {
            _button_music.GetComponentInChildren<Image>().sprite = _music_off;
            WEntry.instance.GetManager<WAudioManager>().music_volume = 0;
        }
        else
        {
            _button_music.GetComponentInChildren<Image>().sprite = _music_on;

            WEntry.instance.GetManager<WAudioManager>().music_volume = 1;
        }
    }
}
