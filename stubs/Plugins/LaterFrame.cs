// Stand-in-only helper for the service stand-ins (PlayFab, Facebook, billing, permissions): answers arrive on a later frame, as a reply from outside would.
using System;
using System.Collections;
using UnityEngine;

namespace StandIns
{
    /// <summary>
    /// Runner object made on first use and kept across scenes; when it is destroyed (Engine.Reset)
    /// the answers still pending are dropped with it.
    /// </summary>
    public class LaterFrame : MonoBehaviour
    {
        private static LaterFrame runner;

        public static void Run(Action answer)
        {
            if (runner == null)
            {
                var go = new GameObject("ServiceStandIns");
                DontDestroyOnLoad(go);
                runner = go.AddComponent<LaterFrame>();
            }
            runner.StartCoroutine(Answer(answer));
        }

        private static IEnumerator Answer(Action answer)
        {
            yield return null;
            answer();
        }
    }
}
