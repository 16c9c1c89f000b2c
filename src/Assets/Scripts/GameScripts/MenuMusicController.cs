/*
 * Drives menu audio through two sources: musicSource for background music and soundSource for
 * one-shot effects (click, cash register, drill, swoosh). InitMusic starts music only when
 * GameProperties.isMusicEnabled is set. Each effect method returns early unless isSoundsEnabled is
 * set, so the flags are read at call time and a change affects only later calls.
 */
using UnityEngine;

public class MenuMusicController : MonoBehaviour
{
    [Header("Audio sources")]
    [Space(15)]
	public AudioSource musicSource;
    public AudioSource soundSource;

    [Space(15)]
    public AudioClip clickSound;
    public AudioClip cashRegisterSound;
    public AudioClip drillSound;
    public AudioClip swooshSound;

    public void InitMusic()
    {
        if (GameProperties.isMusicEnabled)
            PlayBackgroundMusic();
    }

    public void PlayBackgroundMusic()
    {
        // Plays without any check; the music setting is consulted only in InitMusic.
        musicSource.Play();
    }

    public void StopBackgroundMusic()
    {
        musicSource.Stop();
    }

    public void PlaySwooshSound()
    {
        if (!GameProperties.isSoundsEnabled)
        {
            return;
        }

        // PlayOneShot layers the clip on soundSource without replacing whatever that source is
        // already playing.
        soundSource.PlayOneShot(swooshSound);
    }

    public void PlayDrillSound()
    {
        if (!GameProperties.isSoundsEnabled)
        {
            return;
        }

        soundSource.PlayOneShot(drillSound);
    }

    public void PlayClickSound()
    {
        if (!GameProperties.isSoundsEnabled)
        {
            return;
        }
        soundSource.PlayOneShot(clickSound);
    }

    public void PlayCashRegisterSound()
    {
        if (!GameProperties.isSoundsEnabled)
        {
            return;
        }

        soundSource.PlayOneShot(cashRegisterSound);
    }
}
