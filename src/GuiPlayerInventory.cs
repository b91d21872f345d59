/*
 * Declares an empty inventory behaviour and a serializable record that pairs a character id with
 * its main and special spell ids and their sprites.
 */
using System;
using MelviZa;
using UnityEngine;
using UnityEngine.UI;

namespace BAT
{
    public class GuiPlayerInventory : MonoBehaviour
    {
    }
}

[Serializable]
public class CharSprites
{
    public string CharacterId;
    public Sprite MainSprite;
    public Sprite SpecialSprite;
    public string SpecialId;
    public string MainId;

    public CharSprites(string characterId, string specialId, string mainId)
    {
        CharacterId = characterId;
        SpecialId = specialId;
        MainId = mainId;
        // Both sprites are fetched from ResourcesManager during construction, so its instance must
        // already exist.
        MainSprite = BAT.ResourcesManager.Instance.GetSpellSprite(MainId);
        SpecialSprite = BAT.ResourcesManager.Instance.GetSpellSprite(SpecialId);
    }
}
