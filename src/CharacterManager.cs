/*
 * Serves the "characters" config: lists of player and enemy character definitions, looked up by
 * dataId or drawn at random. Lookups return the result of Copy rather than the stored list
 * entries. GetNormalized combines a player definition with the level upgrade from
 * PlayerLevelsManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BAT
{
    public class CharacterManager : Singleton<CharacterManager>, IConfigManager
    {
        [Serializable]
        public class sCharacterManager : ISData
        {
            public List<sCharacter> playerCharacters;
            public List<sEnemyCharacter> enemyCharacters;
        }

        [SerializeField] private sCharacterManager sData;

        public string ConfigName
        {
            get { return "characters"; }
        }

        public object SaveToConfig()
        {
            return sData;
        }

        public void Init(object data)
        {
            SetData(data);
        }

        public Type DataType
        {
            get { return typeof(sCharacterManager); }
        }

        public static int CalculateLevel(int experience)
        {
            // The level is experience divided by 1000, rounded up and never below 1. So 0 gives 1,
            // 1000 gives 1, 1001 gives 2 and 2500 gives 3.
            return (int)Math.Max(1, Math.Ceiling(experience / 1000f));
        }

        public sCharacter GetPlayerCharacterByDataId(string dataId)
        {
            // An unknown id logs an error and returns null. If ids repeat, the first match is
            // used.
            var charData = sData.playerCharacters.FirstOrDefault(x => x.dataId == dataId);
            if (charData == null)
            {
                Debug.LogError(string.Format("\"{0}.json\", no player character with id: {1}", ConfigName, dataId));
                return null;
            }
            return charData.Copy();
        }

        public sEnemyCharacter GetCharacterByDataId(string dataId)
        {
            var charData = sData.enemyCharacters.FirstOrDefault(x => x.dataId == dataId);
            if (charData == null)
            {
                Debug.LogError(string.Format("\"{0}.json\", no enemy character with id: {1}", ConfigName, dataId));
                return null;
            }
            return charData.Copy();
        }

        public int PlayerCharactersCount
        {
            get { return sData.playerCharacters.Count; }
        }
        
        public List<sCharacter> GetPossiblePlayerCharacters()
        {
            List<sCharacter> res = new List<sCharacter>();

            foreach (var ch in sData.playerCharacters)
            {
                // These are plain substring tests, so any dataId containing one of these ids
                // anywhere is left out.
                if (ch.dataId.Contains("bill") || ch.dataId.Contains("ted") || ch.dataId.Contains("rufus"))
                {
                    continue;
                }

                res.Add(ch.Copy());
            }

            return res;
        }

        public List<string> GetRandomPlayerCharacterIds(int amount)
        {
            // amount is clamped to 0..count. Each pick is removed from a working list, so no
            // character is chosen twice. Asking for 5 of 3 characters gives all 3 in random order.
            amount = Mathf.Clamp(amount, 0, sData.playerCharacters.Count);
            List<string> dataIds = new List<string>();
            List<sCharacter> remaining = new List<sCharacter>(sData.playerCharacters);

            for (int i = 0; i < amount; i++)
            {
                int ri = UnityEngine.Random.Range(0, remaining.Count);
                sCharacter res = remaining[ri];
                remaining.RemoveAt(ri);
                dataIds.Add(res.dataId);
            }

            return dataIds;
        }

        /// <summary>
        /// Same draw as GetRandomPlayerCharacterIds, but it returns the Copy results of the entries
        /// instead of their ids.
        /// </summary>
        public List<sCharacter> GetRandomPlayerCharacters(int amount)
        {
            amount = Mathf.Clamp(amount, 0, sData.playerCharacters.Count);
            List<sCharacter> characters = new List<sCharacter>();
            List<sCharacter> remaining = new List<sCharacter>(sData.playerCharacters);

            for (int i = 0; i < amount; i++)
            {
                int ri = UnityEngine.Random.Range(0, remaining.Count);
                sCharacter res = remaining[ri].Copy();
                remaining.RemoveAt(ri);
                characters.Add(res);
            }

            return characters;
        }

        public void SetData(object data)
        {
            sCharacterManager dataManager = data as sCharacterManager;
            // Init goes through here and stores Copy of the passed object. A null or differently
            // typed argument makes this call throw.
            sData = dataManager.Copy<sCharacterManager>();
        }

        public TypeOfOrigin GetOrigin(sCharacter character)
        {
            // Reference equality is used here: only the exact MainCharacter instance counts as the
            // player, and a Copy with the same data counts as npc.
            if (object.ReferenceEquals(character, PlayerManager.Instance.MainCharacter))
            {
                return TypeOfOrigin.player;
            }
            return TypeOfOrigin.npc;
        }


		public sCharacter GetNormalized(string dataId, int level)
		{
			var character = GetPlayerCharacterByDataId(dataId);
			var upgrade = PlayerLevelsManager.Instance.GetCurrentUpgrade(dataId, level);
			// The upgrade is applied only when it belongs to this character id; otherwise the base
			// definition is returned.
			if (upgrade.characterId == dataId)
			{
				character.Upgrade(upgrade);
			}
			return character;
		}
    }
}
