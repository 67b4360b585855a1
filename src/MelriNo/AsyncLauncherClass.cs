using System.Threading;
using System.Collections.Generic;

namespace MelriNo
{
	/// <summary>
	/// AsynchLauncher provides a mechanism to start a lot of tasks in an asynchrone way.
	/// Therefore it uses a worker thread and a task queue.
	/// </summary>
	public class AsyncLauncherClass
	{
		/// <summary>
		/// Volatile so the State getter can read it without taking the lock; every write happens
		/// under syncObject.
		/// </summary>
		volatile private StateEnum state = StateEnum.Stopped;
		volatile private StateEnum requestedState = StateEnum.Stopped;
		/// <summary>
		/// Start, Pause and Stop set this flag, and the worker clears it once it copies
		/// requestedState into state. A request made while a task runs is therefore seen on the
		/// next pass.
		/// </summary>
		volatile private bool newStateRequested = false;
		private object syncObject = new object();
		private Thread thread = null;
        private List<EntryClass> list = new List<EntryClass>();

        /// <summary>
        /// Different states a AsyncLauncherClass can be at('Stopped', 'Paused', 'Started')
        /// </summary>
        public enum StateEnum
        {
            // TaskQueue handling is stopped. 
            Stopped = 0,
            // TaskQueue handling is paused. All tasks can be added to the queue. Tasks will not be dequeued and launched until the task queue handling is switched to Started
            Paused,
            // TaskQueue handling is started. Tasks witch are added will be started automatically. To stop processing state should bee switched to Paused or Stopped
            Started,
        }

        /// <summary>
        /// Defines Struktur for queue-List
        /// <param name="task">Task to perform</param>
        /// <param name="runner">Task toperformed by Runner</param>
        /// </summary>
        private class EntryClass
        {
            public object Task;
            public Runner Runner;

            public EntryClass(object task, Runner runner)
            {
                this.Task = task;
                this.Runner = runner;
            }
        }

        /// <summary>
        /// A runner defines a function to be executed by the AsyncLauncher.
        /// </summary>
        /// <param name="task"></param>
        public delegate void Runner(object task);

        /// <summary>
        /// Gets the current state of the AsyncLauncher instance
        /// </summary>
        public StateEnum State
        {
            get
            {
                return state;
            }
        }

        /// <summary>
        /// Informs the asynchonous AsynchLauncher worker thread to go ahead with processing tasks
        /// </summary>
        public void Start()
        {
            lock (syncObject)
            {
                requestedState = StateEnum.Started;
                newStateRequested = true;

                // Only a stopped instance gets a new thread. state becomes Started before the
                // thread runs, so a second Start pulses the existing worker instead of creating
                // another one.
                if (state == StateEnum.Stopped)
                {
                    state = StateEnum.Started;
                    thread = new Thread(Run);
                    thread.Start();
                }
                else
                {
                    Monitor.Pulse(syncObject);
                }
            }
        }

        /// <summary>
        /// Informs the asynchonous AsynchLauncher worker thread to pause the task processing. Intances are still usable, but no task is processed.
        /// </summary>
        public void Pause()
        {
            lock (syncObject)
            {
                requestedState = StateEnum.Paused;
                newStateRequested = true;
                Monitor.Pulse(syncObject);
            }
        }

        /// <summary>
        /// Informs the asynchonous AsynchLauncher worker thread to stop the task processing. Intances should no longer be used.
        /// </summary>
        public void Stop()
        {
            lock (syncObject)
            {
                requestedState = StateEnum.Stopped;
                newStateRequested = true;
                Monitor.Pulse(syncObject);
            }
        }

        /// <summary>
        /// Adds a task and a runner function to the queue
        /// </summary>
        public void Add(object task, Runner runner)
        {
            lock (syncObject)
            {
                list.Add(new EntryClass(task, runner));
                // Wakes a worker that is idle on an empty queue. A paused worker also wakes, finds
                // it is still paused and waits again.
                Monitor.Pulse(syncObject);
            }
        }

        /// <summary>
        /// Removes a task from the queue.
        /// </summary>
        /// <param name="task">Task to remove from the queue.</param>
        /// <returns>True if the task could be removed. False otherwise.</returns>
        public bool Remove(object task)
        {
            bool found = false;

            lock (syncObject)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    // On object, == compares references, so only the instance passed to Add
                    // matches. Only the first match is removed, and a task the worker has already
                    // dequeued is no longer found.
                    if (list[i].Task == task)
                    {
                        list.RemoveAt(i);
                        found = true;
                        break;
                    }
                }
            }

            return found;
        }

        /// <summary>
        /// Clears the whole queue.
        /// </summary>
        public void Clear()
        {
            lock (syncObject)
            {
                // A task the worker has already taken keeps running.
                list.Clear();
            }
        }

        /// <summary>
        /// Returns 'True' if the queue of tasks is not empty, 'False' otherwise
        /// </summary>
        public bool HasTasks()
        {
            bool queueFilled = false;

            lock (syncObject)
            {
                queueFilled = list.Count > 0;
            }

            return queueFilled;
        }

        /// <summary>
        /// Worker thread run function watching for tasks to process and processing them.
        /// </summary>
        private void Run()
        {
            bool stopped;
            bool runNext;
            EntryClass entry = null;

            do
            {
                lock (syncObject)
                {
                    // The pending request is applied before deciding to wait. A Pulse sent while
                    // the worker ran a task is lost, and only this flag carries the request.
                    if (newStateRequested)
                    {
                        state = requestedState;
                        newStateRequested = false;
                    }

                    // A Stopped state never waits, so the loop can end.
                    if (state == StateEnum.Paused || (state == StateEnum.Started && list.Count == 0))
                    {
                        // Wait releases the lock until a Pulse. The state is re-read afterwards,
                        // and a wake-up that changes nothing falls through to another pass.
                        Monitor.Wait(syncObject);
                        if (newStateRequested)
                        {
                            state = requestedState;
                            newStateRequested = false;
                        }
                    }

                    stopped = state == StateEnum.Stopped;
                    runNext = state == StateEnum.Started && list.Count > 0;

                    if (runNext)
                    {
                        // The oldest entry is taken first.
                        entry = list[0];
                        list.RemoveAt(0);
                    }
                }

                if (runNext)
                {
                    // The runner is called outside the lock, so Add, Remove and the state calls
                    // from other threads are not blocked while a task runs. Stop takes effect only
                    // after the current runner returns. An exception from the runner is not caught
                    // in this loop.
                    entry.Runner(entry.Task);
                }
            }
            while (stopped == false);
        }
	}
}
