/*
 * Runs Lua callbacks on timers from Update and keeps named one-shot Lua callbacks. AddTimer stamps
 * each timer with the running clock `temp`. Each frame, Update advances that clock and fires any
 * timer whose interval has passed since its stamp, then re-stamps it and counts down its remaining
 * runs. RemoveTimer may run inside a callback, and it signals Update through the shared `skip`
 * flag. Both collections are created in Start.
 */
using UnityEngine;
using System.Collections.Generic;
using LuaInterface;

public class Timer
{
    public int id;
    public float interval;
    public int times;
    public float record;
    public LuaFunction callback;
    public Timer(int id, float interval, int times, LuaFunction callback, float record)
    {
        this.interval = interval;
        this.times = times;
        this.callback = callback;
        this.id = id;
        this.record = record;
    }
}

public class UpdateFunction : MonoBehaviour {

    /// <summary>
    /// Time summed from frame deltas. It advances only on frames when at least one timer exists.
    /// </summary>
    public float temp { get; set; }
    /// <summary>
    /// Incremented on each AddTimer, so ids handed out by one instance never repeat.
    /// </summary>
    private int id = 1000;
    private List<Timer> allTimers;
    private Dictionary<string, LuaFunction> iOSCallbackDic;
    private bool skip = false;
    private bool recordTime = false;
    private System.Diagnostics.Stopwatch stopwatch;

    void Start()
    {
        temp = 0;
        allTimers = new List<Timer>();
        iOSCallbackDic = new Dictionary<string, LuaFunction>();
    }
    void Update()
    {
        if(Input.GetKeyDown(KeyCode.C))
        {
            recordTime = true;
        }
        if(allTimers.Count == 0)
        {
            return;
        }
        temp += Time.deltaTime;
        // Walking backward means a RemoveAt at i leaves the lower, unvisited indices in place.
        // Timers added by a callback are appended past i and wait for the next frame.
        for (int i = allTimers.Count - 1; i >= 0; i--)
        {
            // For example, with interval 0.5, a stamp of 2.0 and a clock of 2.6, 0.5 < 0.6 fires.
            // At exactly 2.5 it waits, because the test is strict. Each timer fires at most once
            // per frame.
            if(allTimers[i].interval < temp - allTimers[i].record)
            {
                if(recordTime)
                {
                    stopwatch = new System.Diagnostics.Stopwatch();
                    stopwatch.Start();
                }
                
                // Cleared here so only a RemoveTimer made by this callback counts.
                skip = false;
                Timer timer = allTimers[i];
                timer.callback.Call();
                if (recordTime)
                {
                    stopwatch.Stop();
                    Debug.LogError(timer.id +"："+stopwatch.Elapsed.TotalMilliseconds);
                    recordTime = false;

                }
                // A RemoveTimer call during this callback sets skip: index i may no longer point at
                // this timer, so it is looked up again, and left alone if it was the one removed.
                int index = i;
                if (skip)
                {
                    skip = false;
                    index = allTimers.IndexOf(timer);
                }
                if (index >= 0)
                {
                    i = index;
                    // The stamp becomes the current clock rather than stamp plus interval, so any
                    // overshoot is not carried into the next wait.
                    allTimers[i].record = temp;
                    allTimers[i].times--;
                    // Only a count that reaches exactly zero ends the timer: 3 runs three times.
                    // The default -1, or any count of zero or below, repeats until RemoveTimer.
                    if(allTimers[i].times == 0)
                    {
                        allTimers.RemoveAt(i);
                    }
                }
            }
        }
    }

    public int AddTimer(LuaFunction callback, float interval, int times = -1)
    {
        Timer timer = new Timer(id ++, interval,times,callback, temp);
        allTimers.Add(timer);
        return timer.id;
    }

    public bool ContainTimer(int id)
    {
        for (int i = 0; i < allTimers.Count; i++)
        {
            if (id == allTimers[i].id)
            {
                return true;
            }
        }
        return false;
    }

    public void RemoveTimer(int id)
    {
        for(int i = allTimers.Count - 1; i>=0;i--)
        {
            if(id == allTimers[i].id)
            {
                allTimers.RemoveAt(i);
                skip = true;
                break;
            }
        }
    }
    /// <summary>
    /// The entry is dropped after it runs, so each registration fires at most once.
    /// </summary>
    public void iOSCallBack(string name)
    {
        if(iOSCallbackDic.ContainsKey(name))
        {
            iOSCallbackDic[name].Call();
            iOSCallbackDic.Remove(name);
        }
    }

    /// <summary>
    /// Both branches leave `callback` stored under `name` and replace any earlier one.
    /// </summary>
    public void AddiOSCallBack(string name, LuaFunction callback)
    {
        if(!iOSCallbackDic.ContainsKey(name))
        {
            iOSCallbackDic[name] = callback;
        }
        else
        {
            iOSCallbackDic.Remove(name);
            iOSCallbackDic[name] = callback;
        }
    }
}
