/*
 * Shows the frame rate averaged over blocks of ten frames: Update sums the frame times and on
 * every tenth frame writes 10 divided by that sum, then resets. Awake destroys the parent
 * GameObject.
 */
using TMPro;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace BAT
{
    public class GuiFpsView : AutocachedBehaviour<TextMeshProUGUI>
    {
        int count = 0;
        float sum = 0;

        void Awake()
        {
            Destroy(transform.parent.gameObject);
        }

        [Serializable]
        public class StoneHeap 
        {
            public int mass;
            public List<int> stones = new List<int>();

            /// <summary>
            /// Keeps mass equal to the running total of stones added through this method.
            /// </summary>
            public void AddStone(int stone)
            {
                mass += stone;
                stones.Add(stone);
            }
        }

        void Update()
        {
            count++;
            sum += Time.deltaTime;
            if (count == 10)
            {
                // Example: ten frames totalling 0.2 seconds display 50 in fixed-point form.
                this.Cached.text = (10 / sum).ToString("F");
                count = 0;
                sum = 0;
            }
        }
    }
}
