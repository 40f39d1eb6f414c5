/*
 * Queues events on the thread manager's worker and checks that they run in order, off the test
 * thread. It also checks that an event that throws is logged without stopping the events after it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using BelmeRio;
using Xunit;

[Collection("Game")]
public class ThreadTests
{
    class Ev : AbstractThreadEvent
    {
        public int N;
        public List<int> L;
        public override void UpdateEvent()
        {
            if (N < 0) throw new Exception("tnetBoom");
            // Each entry is N*1000 plus the running thread's id, so one list records both order
            // and thread.
            lock (L) L.Add(N * 1000 + Thread.CurrentThread.ManagedThreadId);
        }
    }

    [Fact]
    public void AddEventRunsInOrderOnTheWorkerAndSurvivesAnException()
    {
        var tm = AppFacade.Instance.GetManager<ThreadManager>("ThreadManager");
        var l = new List<int>();
        foreach (int n in new[] { 1, -1, 2 }) tm.AddEvent(new Ev { N = n, L = l });
        // Polls for up to 200 frames until both surviving entries arrive.
        for (int i = 0; i < 200 && l.Count < 2; i++) { Game.Frames(1); Thread.Sleep(5); }
        // The first entry is 1000 + id, so subtracting 1000 recovers the worker's id.
        int id = l[0] - 1000;
        Assert.NotEqual(Thread.CurrentThread.ManagedThreadId, id);
        Assert.Equal(new[] { 1000 + id, 2000 + id }, l);
        Assert.Contains("tnetBoom", Game.Log);
    }
}
