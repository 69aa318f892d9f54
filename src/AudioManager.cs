/*
 * Gives the game one place to play the win, move and locked-level sounds, reached through the
 * static instance that Awake sets.
 */
using UnityEngine;

/// <summary>
/// Plays the game's sound effects.
/// </summary>
public class AudioManager : MonoBehaviour
{
    public static AudioManager instance;

    public AudioSource winSound;
    public AudioSource moveSound;
    public AudioSource lockedSound;

    void Awake()
    {
        instance = this;
    }

    public void PlayWin()
    {
        winSound.Play();
    }

    public void PlayMove()
    {
        moveSound.Play();
    }

    public void PlayLevelLocked()
    {
        lockedSound.Play();
    }
}
