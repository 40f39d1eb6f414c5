/*
 * Runs queued AbstractThreadEvent objects one at a time on a single background thread, created in
 * Awake and started in Start. AddEvent enqueues events under a lock. The worker loop takes at most
 * one event per pass under the same lock, runs it, then sleeps about a millisecond. The queue and
 * lock are static, so all instances share them, and OnDestroy aborts the thread.
 */
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System;
using UnityEngine;

namespace BelmeRio
{
    public class ThreadManager : BaseManager
    {
        private static readonly object m_lockObject = new object();
        private static Queue<AbstractThreadEvent> events = new Queue<AbstractThreadEvent>();
        private Thread thread;

        public ThreadManager() : base()
        {

        }

        #region 继承的方法

        void Awake()
        {
            thread = new Thread(OnUpdate);
        }

        void Start()
        {
            thread.Start();
        }

        /// <summary>
        /// 线程执行之前，想执行其他线程中的方法，需要先添加该方法
        /// </summary>
        /// <param name="ev"></param>
        public void AddEvent(AbstractThreadEvent ev)
        {
            lock (m_lockObject)
            {
                events.Enqueue(ev);
            }
        }

        /// <summary>
        /// 线程更新
        /// </summary>
        private void OnUpdate()
        {
            while (true)
            {
                lock (m_lockObject)
                {
                    if (events.Count > 0)
                    {

                        AbstractThreadEvent e = events.Dequeue();

                        try
                        {
                            // UpdateEvent runs while the lock is held, so any AddEvent call waits
                            // until it returns.
                            e.UpdateEvent();
                        }
                        catch (Exception ex)
                        {
                            // Only the exception message is logged, and the loop carries on with
                            // the next event.
                            Debug.LogError(ex.Message);
                        }
                    }
                }

                Thread.Sleep(1);
            }
        }

        private void OnDestroy()
        {
            thread.Abort();
        }
        #endregion
    }

}
