/*
 * Awake publishes the instance through current, keeps it across scenes, and takes its two sources
 * in component order. Each named Play method forwards one clip to PlaySound or PlayMusic. Both
 * play it one-shot on the first source, so clips overlap, scaled from the 0–100 volume settings.
 * The score count instead loops on the second source until PlayScoreSound(false) stops it.
 */
using UnityEngine;

/// <summary>
/// Plays the game's sounds at the sound volume and its short music pieces at the music volume.
/// Created once and kept across scenes. The object needs two AudioSources: index 0 plays the
/// sounds, 1 the looping score count.
/// </summary>
public class SoundManager : MonoBehaviour
{
    public static SoundManager current;

    public AudioClip ClickSound, BoardDropSound, SignDropSound, StarSound, ScoreSound;
    public AudioClip FruitLandSound, PopSound, NoMatchSound;
    public AudioClip JuiceCreateSound, JuiceExplodeSound, JugCreateSound, JugExplodeSound, RubyCreateSound, RubyExplodeSound;
    public AudioClip HumanTimeUpSound, HumanOutOfMovesSound, HumanMissionFailedSound;
    public AudioClip TimeUpMusic, OutOfMovesMusic;

    private AudioSource soundSource;
    private AudioSource scoreSource;

    void Awake()
    {
        current = this;
        DontDestroyOnLoad(gameObject);
        // GetComponents returns the sources in component order; with fewer than two, sources[1]
        // throws.
        AudioSource[] sources = GetComponents<AudioSource>();
        soundSource = sources[0];
        scoreSource = sources[1];
    }

    public void PlaySound(AudioClip clip)
    {
        // The setting is read on every call, so a change applies to the next sound; a setting of
        // 80 plays at 0.8.
        soundSource.PlayOneShot(clip, LevelFactory.SoundVolume / 100f);
    }

    void PlayMusic(AudioClip clip)
    {
        // Music shares the sound source and mixes with sounds, but takes the music setting.
        soundSource.PlayOneShot(clip, LevelFactory.MusicVolume / 100f);
    }

    public void PlayScoreSound(bool playing)
    {
        if (playing)
        {
            scoreSource.clip = ScoreSound;
            scoreSource.loop = true;
            // Volume is fixed when the loop starts; a setting changed mid-loop applies only from
            // the next start.
            scoreSource.volume = LevelFactory.SoundVolume / 100f;
            scoreSource.Play();
        }
        else
        {
            scoreSource.Stop();
        }
    }

    public void PlayClickSound() { PlaySound(ClickSound); }
    public void PlayBoardDropSound() { PlaySound(BoardDropSound); }
    public void PlaySignDropSound() { PlaySound(SignDropSound); }
    public void PlayStarSound() { PlaySound(StarSound); }
    public void PlayFruitLandSound() { PlaySound(FruitLandSound); }
    public void PlayPopSound() { PlaySound(PopSound); }
    public void PlayNoMatchSound() { PlaySound(NoMatchSound); }
    public void PlayJuiceCreateSound() { PlaySound(JuiceCreateSound); }
    public void PlayJuiceExplodeSound() { PlaySound(JuiceExplodeSound); }
    public void PlayJugCreateSound() { PlaySound(JugCreateSound); }
    public void PlayJugExplodeSound() { PlaySound(JugExplodeSound); }
    public void PlayRubyCreateSound() { PlaySound(RubyCreateSound); }
    public void PlayRubyExplodeSound() { PlaySound(RubyExplodeSound); }
    public void PlayHumanTimeUpSound() { PlaySound(HumanTimeUpSound); }
    public void PlayHumanOutOfMovesSound() { PlaySound(HumanOutOfMovesSound); }
    public void PlayHumanMissionFailedSound() { PlaySound(HumanMissionFailedSound); }
    public void PlayTimeUpMusic() { PlayMusic(TimeUpMusic); }
    public void PlayOutOfMovesMusic() { PlayMusic(OutOfMovesMusic); }
}
