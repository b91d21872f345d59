/*
 * Turns a character data id and zone into a battle character. The view manager picks a view id,
 * and that view is taken from the object pool. The pooled object is renamed to the data id and
 * parented under this component with its local transform kept. Every renderer, inactive ones
 * included, is hidden. GetPrefab logs an error when the pool has nothing for the id.
 */
using UnityEngine;

namespace BAT
{
    public class MissionCharacterResources : MonoBehaviour
    {

        public BattleCharacter GetCharacterInstance(string characterId, string zoneId)
        {
            var viewId = Singleton<CharacterViewManager>.Instance.GetViewId(characterId, zoneId);
            var prefab = GetPrefab(viewId);
            return CreateInstance(prefab, characterId);
        }

        public BattleCharacter GetPrefab(string viewId)
        {
            BattleCharacter prefab = MelviZa.PoolObjects.Get<BattleCharacter>(viewId);
            if (prefab == null)
            {
                Debug.LogErrorFormat("CharacterView is null (no prefab) for id =\"{0}\"", viewId);
            }
            return prefab;
        }

        private BattleCharacter CreateInstance(BattleCharacter prefab, string characterId)
        {
            prefab.name = characterId;
            prefab.transform.SetParent(transform, false);
            var renderers = prefab.GetComponentsInChildren<Renderer>(true);
            foreach (var r in renderers)
            {
                r.enabled = false;
            }
            return prefab;
        }
    }

}
