using Obnerix;
using UnityEngine;

/// <summary>
/// Plays the game's clips on its channels (AudioSources). PlayClip uses the channel with the clip's
/// own number; one-shots name the channel first and the clip second.
/// </summary>
public class SoundController : MonoSingleton<SoundController>
{
    /// <summary>
    /// Channels shared by several clips. Channel 10 is the GUI animations' one-shots and 13 the
    /// prize wheel.
    /// </summary>
    public enum SoundChannel
    {
        other1 = 11,
        Crystall = 12
    }

    [SerializeField] private AudioSource[] _audioSources;
    [SerializeField] private AudioClip[] _audioClips;

    private bool _soundEnabled = true;

    /// <summary>
    /// Off mutes every channel. Only the settings' sound button saves the choice, so ads and the
    /// splash can mute for a while without changing it.
    /// </summary>
    public bool SoundEnabled
    {
        get { return _soundEnabled; }
        set
        {
            _soundEnabled = value;
            foreach (AudioSource source in _audioSources)
            {
                source.mute = !value;
            }
        }
    }

    public override void Init()
    {
        base.Init();
        // GameController sets the save keys in its Init; reading it first brings it up before
        // the setting is read.
        GameController gameController = MonoSingleton<GameController>.Instance;
        SoundEnabled = SavingData.GetData("SoundEnable") == 1;
    }

    public void PlayClip(int clip, float delay = 0f, float volume = 1f)
    {
        AudioSource source = _audioSources[clip];
        source.clip = _audioClips[clip];
        source.volume = volume;
        source.PlayDelayed(delay);
    }

    public void PlayClip(ESounds clip, float delay = 0f, float volume = 1f)
    {
        PlayClip((int)clip, delay, volume);
    }

    public void PlayOneShotClip(int channel, int clip)
    {
        _audioSources[channel].PlayOneShot(_audioClips[clip]);
    }

    public void PlayOneShotClip(SoundChannel channel, int clip)
    {
        PlayOneShotClip((int)channel, clip);
    }

    public void SetAudioSourcePitch(int channel, float pitch)
    {
        _audioSources[channel].pitch = pitch;
    }

    /// <summary>
    /// Кнопка звука в настройках.
    /// </summary>
    public void OnSwitchSound()
    {
        SoundEnabled = !SoundEnabled;
        SavingData.SetData("SoundEnable", SoundEnabled ? 1 : 0);
    }
}
