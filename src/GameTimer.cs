/*
 * Stopwatch on Time.timeSinceLevelLoad that sums running time across pauses and compares it with a
 * delay. startTime marks the start of the current running stretch and savedTime banks earlier
 * stretches and manual adjustments, and GetTime adds the two while playing.
 */
using System.Collections; using System.Collections.Generic; using UnityEngine;


[System.Serializable]
public class GameTimer
{

    private float delay, startTime, savedTime;
    private bool playing, playOneTime;

    public GameTimer(float delay, bool start = false)
    {
        this.delay = delay;
        if (start)
        {
            Start();
        }
    }

    public void Start()
    {
        if (!playing)
        {
            // Reset has no effect until the timer has been started or resumed once.
            playOneTime = true;
            Reset();
            playing = true;
        }
    }

    public void Reset()
    {
        if (!playOneTime)
        {
            return;
        }

        startTime = GetCurrentTime();
        savedTime = 0;
    }

    public void Stop()
    {
        if (playing)
        {
            SaveTime();
            playing = false;
        }
    }

    public void Resume()
    {
        if (!playing)
        {
            playOneTime = true;
            // Unlike Start, savedTime is kept, so elapsed time continues from where Stop left it.
            startTime = GetCurrentTime();
            playing = true;
        }
    }

    private void SaveTime()
    {
        if (playing)
        {
            float deltatime = GetCurrentTime() - startTime;
            AddTime(deltatime);
            startTime = GetCurrentTime();
        }
    }

    public float GetTime()
    {
        return playing ? GetCurrentTime() - startTime + savedTime : savedTime;
    }

    public void AddTime(float delta)
    {
        savedTime += delta;
    }

    public void ReduceSavedTime(float delta)
    {
        savedTime -= delta;
        if (savedTime < 0)
        {
            savedTime = 0;
        }
    }

    public float GetDelay()
    {
        return delay;
    }

    public void SetDelay(float delay)
    {
        this.delay = delay;
    }

    public float GetTimeleft()
    {
        float result = GetDelay() - GetTime();
        return result > 0 ? result : 0;
    }

    public void SetDone()
    {
        Reset();
        // Leaves playing unchanged, so a stopped timer reads exactly the delay and counts as done.
        savedTime = GetDelay();
    }

    public bool IsDone()
    {
        return GetTime() >= GetDelay();
    }

    public int ResetSynchro()
    {
        SaveTime();
        // Counts whole delays elapsed and keeps the remainder: a delay of 2 with 5 seconds banked
        // returns 2 and leaves 1. With a delay of 0 or less it returns the banked time in whole
        // milliseconds and clears it.
        int tours = GetDelay() > 0 ? (int)(savedTime / GetDelay()) : (int)(savedTime * 1000);
        savedTime -= GetDelay() > 0 ? tours * GetDelay() : savedTime;
        return tours;
    }

    public bool IsPlaying()
    {
        return playing;
    }

    private float GetCurrentTime()
    {
        float t;
        try
        {
            t = Time.timeSinceLevelLoad;
        }
        catch
        {
            t = 0;
        }
        return t;
    }

}
