/*
 * Plays a level's background music and UI click sound. InitMusic and PlayClickSound each check
 * their static GameProperties toggle before playing.
 */
using UnityEngine;

public class LevelMusicController : MonoBehaviour
{
    [Header("Audio sources")]
    [Space(15)]
	public AudioSource musicSource;
    public AudioSource uiAdioSource;

    [Space(15)]
    public AudioClip clickSound;

    public void InitMusic()
    {
        if (GameProperties.isMusicEnabled)
            PlayBackgroundMusic();
    }

    public void PlayClickSound()
    {
        if (!GameProperties.isSoundsEnabled)
            return;

        // PlayOneShot lets rapid clicks overlap on the same source instead of restarting one clip.
        uiAdioSource.PlayOneShot(clickSound);
    }

    public void PlayBackgroundMusic()
    {
        musicSource.Play();
    }

    public void StopBackgroundMusic()
    {
        musicSource.Stop();
    }
}
