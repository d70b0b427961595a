/*
 * Runs a named background worker thread that loops until told to stop, and each time IsDone is
 * cleared it does one pass (a 100 ms sleep) and sets the flag again. Callers poll IsDone and set
 * it to false to ask for another pass. DestroyThread ends the loop, and an exception inside a pass
 * also ends it.
 */
using System;
using System.Threading;
using UnityEngine;

namespace Game.Threading
{
    public class ComputationThread
    {
        /// <summary>
        /// Checked by the worker on every iteration; set by DestroyThread or by the catch block.
        /// </summary>
        bool exitLoop;
        /// <summary>
        /// False means a pass is pending; the worker sets it to true when the pass finishes.
        /// </summary>
        bool isDone;
        Thread thread;

        readonly object sync = new object();
        readonly Vector3?[] players;
        readonly Vector3[] input;

        /// ctor

        public ComputationThread(string name, Vector3?[] players, Vector3[] input)
        {
            Dev.Info(name + " thread has started");
            thread = new Thread(ThreadMain);
            thread.Name = name;
            // A background thread does not keep the process alive when the foreground threads end.
            thread.IsBackground = true;
            thread.Start();
            this.players = players;
            this.input = input;
        }

        public void ThreadMain()
        {
            Debug.Log(string.Format("{0} thread has started", Thread.CurrentThread.Name));
            while (!exitLoop)
            {
                if (!isDone)
                {
                    try
                    {
                        Thread.Sleep(100);

                        isDone = true;
                    }
                    catch (Exception e)
                    {
                        Dev.Error(e, " Exception Thread");
                        exitLoop = true;
                    }
                }
            }

            Debug.Log(string.Format("{0} thread has ended", Thread.CurrentThread.Name));
        }

        /// <summary>
        /// Reads and writes go through the sync lock; setting false queues one more pass of the
        /// loop.
        /// </summary>
        public bool IsDone
        {
            get
            {
                bool temp = false;
                lock (sync)
                {
                    temp = isDone;
                }
                return temp;
            }
            set
            {
                lock (sync)
                {
                    isDone = value;
                }
            }
        }

        public void DestroyThread()
        {
            // Only sets the flag: the loop stops at its next check, and the caller does not wait
            // for the thread to end.
            exitLoop = true;
        }
    }
}
