namespace BAT
{
    using UnityEngine;

    public class MissionLocation : GameElement2D, IPoolable
    {
        /// <summary>
        /// Sets the active.
        /// </summary>
        /// <param name="value">If set to <c>true</c> value.</param>
        public void SetActive(bool value)
        {
            gameObject.SetActive(value);
        }

        /// <summary>
        /// Poolable
        /// </summary>
        public void OnReturnToPool()
        {
            // Hidden on return, so a reused marker needs SetActive(true) to show again.
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Gets a value indicating whether this instance can be used.
        /// </summary>
        public bool CanUse
        {
            get
            {
                // Always available, whether the marker is shown or hidden.
                return true;
            }
        }
    }
}
