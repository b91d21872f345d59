// Stand-in for GameAnalyticsSDK.GameAnalytics (GameAnalytics SDK): logs each event and keeps the sent ones in SentEvents.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace GameAnalyticsSDK
{
    /// <summary>
    /// Events are kept as "kind:part:part...", e.g. "design:battle_won:1" or
    /// "progression:Complete:mission1:score=30". Dimensions and ids are only logged.
    /// </summary>
    public static class GameAnalytics
    {
        /// <summary>
        /// This list exists only in this stub; it grows with every event and nothing here clears
        /// it.
        /// </summary>
        public static readonly List<string> SentEvents = new List<string>();

        public static void SetCustomDimension01(string dimension)
        {
            Debug.Log("GameAnalytics: custom dimension 01 = " + dimension);
        }

        public static void SetCustomDimension03(string dimension)
        {
            Debug.Log("GameAnalytics: custom dimension 03 = " + dimension);
        }

        public static void SetCustomId(string customId)
        {
            Debug.Log("GameAnalytics: custom id = " + customId);
        }

        public static void SetFacebookId(string facebookId)
        {
            Debug.Log("GameAnalytics: facebook id = " + facebookId);
        }

        public static void NewDesignEvent(string eventName, float eventValue)
        {
            Send("design", eventName, eventValue.ToString(CultureInfo.InvariantCulture));
        }

        public static void NewBusinessEvent(string currency, int amount, string itemType, string itemId, string cartType)
        {
            Send("business", currency, amount.ToString(CultureInfo.InvariantCulture), itemType, itemId, cartType);
        }

        public static void NewResourceEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
        {
            Send("resource", flowType.ToString(), currency, amount.ToString(CultureInfo.InvariantCulture), itemType, itemId);
        }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01)
        {
            Send("progression", progressionStatus.ToString(), progression01);
        }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, string progression02)
        {
            Send("progression", progressionStatus.ToString(), progression01, progression02);
        }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, string progression02, string progression03)
        {
            Send("progression", progressionStatus.ToString(), progression01, progression02, progression03);
        }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, int score)
        {
            Send("progression", progressionStatus.ToString(), progression01, "score=" + score);
        }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, string progression02, int score)
        {
            Send("progression", progressionStatus.ToString(), progression01, progression02, "score=" + score);
        }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, string progression02, string progression03, int score)
        {
            Send("progression", progressionStatus.ToString(), progression01, progression02, progression03, "score=" + score);
        }

        /// <summary>
        /// Every event is recorded exactly as given, with no check of its fields; the SDK validates
        /// events, drops invalid ones and sends the rest to its servers.
        /// </summary>
        private static void Send(params string[] parts)
        {
            var sent = string.Join(":", parts);
            SentEvents.Add(sent);
            Debug.Log("GameAnalytics: " + sent);
        }
    }
}
