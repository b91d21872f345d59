using System;

namespace BAT
{
    /// <summary>
    /// Reference to a spell-effect table entry: effectType is the exact name of a list in
    /// SpellEffectsManager.sSpellEffects, effectId and level pick the entry there.
    /// </summary>
    [Serializable]
    public class sMagicEffect : ISData
    {
        public string effectId;
        public string effectType;
        public int level;
        public int priority;
    }
}
