/*
 * Handle for one scheduled callback: it holds the function and its UTC due time, and passes
 * rescheduling and cancelling on to the shared Updater.
 */
using UnityEngine;
using System;

namespace SimulationUpdate
{
	public class Invoke
	{
		public Function function;
		public float delay;
		public DateTime stamp;

		public Invoke(Function function, DateTime stamp, float delay = -1)
		{
			this.function = function;
            // Any delay other than -1 replaces stamp with now plus that many milliseconds, so
            // delay 500 makes the callback due half a second after construction.
            if (delay == -1)
            {
                this.stamp = stamp;
            }
            else
            {
                this.stamp = DateTime.UtcNow.AddMilliseconds(delay);
            }
		    
			this.delay = delay;
		}

		public void ChangeTimeStamp(DateTime stamp)
		{
			Updater.Instance.ChangeTimeStamp(this, stamp);
		}

		public void Remove()
		{
			Updater.Instance.RemoveInvoke(this);
		}
	}
}
