/*
 * Holds the "missions" config and looks up its entries by id. Every lookup goes through Find,
 * which logs a warning and returns null when nothing matches. Each lookup reads sData, which Init
 * sets. SelectedMission is set from outside, for example by the mission list on a click.
 * SelectedMissionBooster reads it and asks BoosterConfigManager for the next booster from the
 * sequence that matches the mission's type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BAT
{
    /// <summary>
    /// The missions and the content of their modules (battles, dialogs, narrations, special
    /// entries, transformations), and the mission the player has chosen.
    /// </summary>
    public class MissionManager : Singleton<MissionManager>, IConfigManager
    {
        [Serializable]
        public class sMissionManager : ISData
        {
            public List<sMission> missions = new List<sMission>();
            public List<sBattle> battles = new List<sBattle>();
            public List<sDialog> dialogs = new List<sDialog>();
            public List<sNarration> narrations = new List<sNarration>();
            public List<sPlayerInSpecial> playerInSpecials = new List<sPlayerInSpecial>();
            public List<sTransformation> transformations = new List<sTransformation>();
        }

        [SerializeField] sMissionManager sData;

        public object SaveToConfig() { return sData; }
        public void Init(object data) { sData = data as sMissionManager; }

        public string ConfigName => "missions";
        public Type DataType => typeof(sMissionManager);

        /// <summary>
        /// The catalogue entry of the chosen mission; null until one is chosen.
        /// </summary>
        public sMission SelectedMission { get; set; }

        /// <summary>
        /// A copy of the booster the selected mission gives next, from its type's sequence (a
        /// copy, because opening a booster adds to its guaranteed drop).
        /// </summary>
        public sBooster SelectedMissionBooster
        {
            get
            {
                if (SelectedMission == null)
                    return null;
                var boosters = BoosterConfigManager.Instance;
                TypeOfMission type;
                // A missionType that does not parse falls back to the dungeon sequence.
                if (!SelectedMission.missionType.TryParseToEnum(out type, false))
                    type = TypeOfMission.dungeon;
                sBooster booster;
                switch (type)
                {
                    case TypeOfMission.dungeon:
                        booster = boosters.GetDungeonBoosterFromSequence();
                        break;
                    case TypeOfMission.daily:
                        booster = boosters.GetDailyBoosterFromSequence();
                        break;
                    // Any other type, tutorial among them, takes the quest sequence.
                    default:
                        booster = boosters.GetQuestBoosterFromSequence();
                        break;
                }
                return SData.Copy(booster);
            }
        }

        public List<sMission> GetAllMissions()
        {
            // Returns the config list itself, not a copy; the mission list screen filters
            // tutorials out of it.
            return sData.missions;
        }

        public sMission GetMissionById(string missionId)
        {
            // Each getter matches on its own id field: missionId for missions, moduleId for
            // battles, special entries and transformations, dialogId for dialogs and narrationId
            // for narrations.
            return Find(sData.missions, x => x.missionId == missionId, missionId);
        }

        public sBattle GetBattle(string moduleId)
        {
            return Find(sData.battles, x => x.moduleId == moduleId, moduleId);
        }

        public sDialog GetDialog(string id)
        {
            return Find(sData.dialogs, x => x.dialogId == id, id);
        }

        public sNarration GetNarration(string id)
        {
            return Find(sData.narrations, x => x.narrationId == id, id);
        }

        public sPlayerInSpecial GetPlayerInSpecial(string id)
        {
            return Find(sData.playerInSpecials, x => x.moduleId == id, id);
        }

        public sTransformation GetTransformation(string id)
        {
            return Find(sData.transformations, x => x.moduleId == id, id);
        }

        /// <summary>
        /// Returns the first match. The warning names the type; for example, GetBattle("b1") with
        /// no match logs missions: no sBattle "b1" and returns null.
        /// </summary>
        private T Find<T>(List<T> list, Func<T, bool> match, string id) where T : class
        {
            var data = list.FirstOrDefault(match);
            if (data == null)
                Debug.LogWarning($"{ConfigName}: no {typeof(T).Name} \"{id}\"");
            return data;
        }
    }
}
