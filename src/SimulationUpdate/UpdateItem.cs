/*
 * Component that fires one Invoke: Create starts a coroutine that waits until the due time, calls
 * the function and then asks the Updater to remove the entry. SetDate restarts that wait with a
 * new time.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using SimulationUpdate;

namespace SimulationUpdate
{
    public class UpdateItem : MonoBehaviour
    {
        public string myName;
        private DateTime date;
        public string dateSt;
        private Invoke invoke;
        private Coroutine fireRoutine;

        public void Create(Invoke invoke)
        {
            myName = invoke.function.Method.ToString();
            date = invoke.stamp;
            this.dateSt = this.date.ToString();
            this.invoke = invoke;
            fireRoutine = this.StartCoroutine(FireFunction(this.invoke));
        }

        /// <summary>
        /// Stopping the running coroutine first leaves only one waiting copy, so the function still
        /// fires once.
        /// </summary>
        public void SetDate(DateTime date)
        {
            if (fireRoutine != null)
            {
                StopCoroutine(fireRoutine);
            }
            this.date = date;
            this.dateSt = date.ToString();
            fireRoutine = StartCoroutine(FireFunction(this.invoke));
        }

        IEnumerator FireFunction(Invoke invoke)
        {
            // Waits one frame at a time while the due time is not yet past or the game is paused
            // with timeScale 0. Due times are compared against UtcNow.
            while (date.CompareTo(DateTime.UtcNow) >= 0 || Time.timeScale == 0) { yield return null; }
            invoke.function();
            // Drops its entry from the updater, which destroys only this component.
            invoke.Remove();
        }
    }

}
