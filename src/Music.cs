/*
 * Plays a list of songs in rotation while auto is set. Update watches the looping AudioSource.
 * While it is silent, Update waits a random rest time before starting the current song. While it
 * plays, Update counts loops by spotting the playback time jump backwards, and after maxLoops
 * wraps it fades the song out, stops it and loads the next one.
 */
using UnityEngine.UI;
using UnityEngine;
using System;

public class Music : MonoBehaviour 
{

    [System.Serializable] public class MusicProperties
    {
        public 
        AudioClip           track                 = null;

        public float        maxVolume             = 0.3f;
        public int          maxLoops              = 2;
        public float        fadeOutTime           = 35.0f;
    }



    public AudioSource      audioSource           = null;
    public MusicProperties[]
                            songs                 = null;

    public bool             auto                  = false;

    public Vector2          restTimeRange         = new Vector2(25.0f, 35.0f);
    public bool             startRandomSong       = true;

    float                   restTime              = 0.0f;
    float                   restDelta             = 0.0f;
    float                   prevTime              = 0.0f;

    bool                    fadeOut               = false;
    float                   fadeOutDelta          = 0.0f;

    int                     loops                 = 0;
    int                     songIt                = 0;





    void       Awake()
    {
        // Looping is on so the playback time wraps to zero, which is how Update counts loops.
        audioSource.loop = true;
        audioSource.playOnAwake = false;


        if (startRandomSong) {
            // Otherwise the rotation starts at the first song.
            songIt = UnityEngine.Random.Range(0, songs.Length);
        }
    }


    void Update()
    {
        if (!auto) {
            return;
        }


        if (!audioSource.isPlaying) {
            
            restDelta += Time.unscaledDeltaTime;

            // restTime is 0 until the first song plays, so that song starts on the first frame
            // with auto on. Each start draws a new rest from restTimeRange, which is the gap used
            // after that song.
            if (restDelta >= restTime) {

                audioSource.volume = songs[songIt].maxVolume;
                audioSource.clip   = songs[songIt].track;
                
                audioSource.Play();

                prevTime = 0.0f;
                restTime = UnityEngine.Random.Range(restTimeRange.x, restTimeRange.y);
                restDelta   = 0.0f;
            }
            else {
                // When no clip is loaded yet, the song starts without waiting out the rest.
                if (audioSource.clip == null) {

                    audioSource.volume = songs[songIt].maxVolume;
                    audioSource.clip = songs[songIt].track;

                    audioSource.Play();

                    prevTime   = 0.0f;
                    restTime   = UnityEngine.Random.Range(restTimeRange.x, restTimeRange.y);
                    restDelta  = 0.0f;
                }
            }
        }
        else {
            if (fadeOut) {
                fadeOutDelta += Time.unscaledDeltaTime;
                // Volume eases from maxVolume to 0 over fadeOutTime, 35 s by default. After that
                // the song stops, loops resets and the index wraps, so with 3 songs index 2 goes
                // to 0.
                audioSource.volume = Mathf.SmoothStep(songs[songIt].maxVolume, 0.0f, fadeOutDelta / songs[songIt].fadeOutTime);

                if (fadeOutDelta >= songs[songIt].fadeOutTime) {

                    fadeOutDelta = 0.0f;
                    fadeOut = false;
                    loops = 0;
                    audioSource.Stop();

                    songIt = ++songIt % songs.Length;

                    audioSource.volume = songs[songIt].maxVolume;
                    audioSource.clip = songs[songIt].track;
                }
            }
            else 
            {
                // A playback time below last frame's means the clip wrapped. With maxLoops 2, the
                // fade starts at the second wrap.
                if (audioSource.time < prevTime) 
                {
                    loops++;

                    if (loops >= songs[songIt].maxLoops) {

                        fadeOut = true;
                    }
                }
            }

            prevTime = audioSource.time;
        }
    }

    /// <summary>
    /// Restarts the current song at full volume when it is at or below half its maxVolume or not
    /// playing, and cancels any fade.
    /// </summary>
    public void soundToggleTest()
    {
        if (audioSource.volume <= songs[songIt].maxVolume * 0.5f 
        ||  !audioSource.isPlaying) 
        {
            audioSource.volume = songs[songIt].maxVolume;
            audioSource.Play();

            restDelta       = 0.0f;
            fadeOutDelta    = 0.0f;
            prevTime        = 0.0f;
            fadeOut         = false;
        }
    }
}
