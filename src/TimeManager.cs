using System.Collections.Generic;
using UnityEngine;

public delegate void TimeCallBack();

public enum TimeFormat
{
    None_H_M_S,
    None_M_S,
    None_S,
    H_M_S,
    H_M,
    D_H,
    D_H_M_S,
    M_S,
    ZM_M_S,
}

/// <summary>
/// Calls each registered callback every time its interval has passed, once or again and again.
/// </summary>
public class TimeManager : MonoBehaviour
{
    private static TimeManager instance;

    private class Trigger
    {
        public string key;
        public float interval;
        public bool repeat;
        public TimeCallBack callback;
        public bool ignoreTimeScale;
        public float elapsed;
        public bool removed;
    }

    private List<Trigger> triggers = new List<Trigger>();

    public static TimeManager GetManager()
    {
        if (instance == null)
        {
            GameObject go = new GameObject("TimeManager");
            DontDestroyOnLoad(go);
            instance = go.AddComponent<TimeManager>();
        }
        return instance;
    }

    /// <summary>
    /// A key registered again replaces what it held.
    /// </summary>
    public void RegisterTriggerTime(string key, float interval, bool repeat, TimeCallBack callback, bool ignoreTimeScale)
    {
        UnRegisterTriggerTime(key);
        Add(key, interval, repeat, callback, ignoreTimeScale);
    }

    public void RegisterTriggerTime(float interval, bool repeat, TimeCallBack callback, bool ignoreTimeScale)
    {
        Add(null, interval, repeat, callback, ignoreTimeScale);
    }

    private void Add(string key, float interval, bool repeat, TimeCallBack callback, bool ignoreTimeScale)
    {
        triggers.Add(new Trigger { key = key, interval = interval, repeat = repeat, callback = callback, ignoreTimeScale = ignoreTimeScale });
    }

    public void UnRegisterTriggerTime(string key)
    {
        Remove(t => t.key == key);
    }

    public void UnRegisterTriggerTime(TimeCallBack callback)
    {
        Remove(t => t.callback == callback);
    }

    // Marks as well as removes, so a trigger dropped inside a callback is skipped for the rest of the frame.
    private void Remove(System.Predicate<Trigger> match)
    {
        foreach (Trigger trigger in triggers.FindAll(match))
        {
            trigger.removed = true;
        }
        triggers.RemoveAll(match);
    }

    void Update()
    {
        foreach (Trigger trigger in triggers.ToArray())
        {
            if (trigger.removed)
                continue;
            trigger.elapsed += trigger.ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
            // The small margin keeps float sums of frame times from running a frame late.
            if (trigger.elapsed >= trigger.interval - 0.0001f)
            {
                trigger.elapsed -= trigger.interval;
                if (!trigger.repeat)
                {
                    Remove(t => t == trigger);
                }
                trigger.callback();
            }
        }
    }
}
