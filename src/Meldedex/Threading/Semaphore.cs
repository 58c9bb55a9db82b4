using System;
using System.Threading;

namespace Meldedex.Threading
{
	/// <summary>
	/// Semaphore class.
	/// </summary>
    /// <remarks>
    /// Semaphores work like locks or Monitors, but unlike them, semaphores
    /// are not owned by any thread. Since semaphores are not associated
    /// with a particular thread, a thread can acquire a semaphore, and another
    /// can release it.
    /// </remarks>
	public class Semaphore
	{
        /// <summary>
        /// Create a semaphore with limit of 1.
        /// </summary>
        public Semaphore() : this(1)
        {
        }

        /// <summary>
        /// Create a semaphore with a certain limit.
        /// </summary>
        /// <param name="count">Max value for the semaphore.</param>
        public Semaphore(int count)
        {
            if (count < 0)
            {
                // A count of 0 is allowed; the first P then blocks until some V.
                throw new ArgumentException("Semaphore must have a count of at least 0.", "count");
            }
            _count = count;
        }

        /// <summary>
        /// Add one to the semaphore value.
        /// </summary>
        public void AddOne()
        {
            V();
        }

        /// <summary>
        /// Wait one (Dijsktra's P Operation)
        /// </summary>
        public void WaitOne()
        {
            P();
        }

        /// <summary>
        /// Wait one (Dijsktra's P Operation)
        /// </summary>
        public void P()
        {
            lock (this)
            {
                // The loop is a while, not an if, so a woken thread rechecks the count. Another
                // thread may have taken the unit between Pulse and reacquiring the lock.
                while (_count <= 0)
                {
                    Monitor.Wait(this);
                }
                _count--;
            }
        }

        /// <summary>
        /// Add One (Dijsktra's V Operation)
        /// </summary>
        public void V()
        {
            lock (this)
            {
                _count++;
                // One unit was added, so one waiter is woken.
                Monitor.Pulse(this);
            }
        }

        /// <summary>
        /// Reset count.
        /// </summary>
        /// <param name="count">new count value.</param>
        public void Reset(int count)
        {
            lock (this)
            {
                // The lock keeps this assignment from interleaving with a P or V in progress.
                _count = count;
                // The new count may free blocked waiters; each rechecks it in P.
                Monitor.PulseAll(this);
            }
        }

        private int
	        _count;	// private count value.
	}
}
