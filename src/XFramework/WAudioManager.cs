/*
 * Plays sounds by key from the Audio sheet on two AudioSources created in Initialize: a looping
 * one for music rows and one for one-shot effects. Both volumes are read from and saved to
 * PlayerPrefs, with a default of 1. A volume of 0 or less acts as mute, so Play skips playback at
 * that level.
 */
using UnityEngine;

/// <summary>
/// 声音管理器：音乐循环播放，音效单次播放；音量保存在 PlayerPrefs
/// </summary>
public class WAudioManager : WManager
{
    #region 变量属性
    private AudioSource _musicSource;
    private AudioSource _effectSource;
    private float _musicVolume;
    private float _effectVolume;

    public float music_volume
    {
        get { return _musicVolume; }
        set
        {
            // True only when going from muted (0 or less) to audible, so raising a volume that is
            // already audible does not call Play again.
            bool isUnmuted = _musicVolume <= 0 && value > 0;
            _musicVolume = value;
            _musicSource.volume = value;
            PlayerPrefs.SetFloat("music_volume", value);
            // 重新打开音乐时继续播放当前音乐
            if (isUnmuted && _musicSource.clip != null)
            {
                _musicSource.Play();
            }
        }
    }

    public float effect_volume
    {
        get { return _effectVolume; }
        set
        {
            _effectVolume = value;
            _effectSource.volume = value;
            PlayerPrefs.SetFloat("effect_volume", value);
        }
    }
    #endregion

    public override void Initialize()
    {
        base.Initialize();
        GameObject audioObj = new GameObject("AudioManager");
        _musicSource = audioObj.AddComponent<AudioSource>();
        // Both sources sit on one GameObject named AudioManager, and only the music source loops.
        _musicSource.loop = true;
        _effectSource = audioObj.AddComponent<AudioSource>();
        _musicVolume = PlayerPrefs.GetFloat("music_volume", 1);
        _musicSource.volume = _musicVolume;
        _effectVolume = PlayerPrefs.GetFloat("effect_volume", 1);
        _effectSource.volume = _effectVolume;
    }

    /// <summary>
    /// 按声音表播放
    /// </summary>
    public void Play(int key)
    {
        AudioRowData rowData = WEntry.instance.GetLogic<WSheetDataPool>().GetSheet<AudioSheetData>().GetRowData(key);
        if (rowData == null)
        {
            return;
        }
        AudioClip clip = Resources.Load<AudioClip>(rowData.clip);
        if (rowData.isMusic)
        {
            // The clip is assigned even while muted, so the music_volume setter can start it
            // later.
            _musicSource.clip = clip;
            if (_musicVolume > 0)
            {
                _musicSource.Play();
            }
        }
        else if (_effectVolume > 0)
        {
            // PlayOneShot lets several effects overlap on the single effect source.
            _effectSource.PlayOneShot(clip);
        }
    }
}
