/*
 * A status-effect buff named by effectName; IsPositive treats it as negative only when the name
 * parses to a value sharing a bit with one of six negative flags.
 */
using System;

namespace BAT
{
    /// <summary>
    /// A TypeOfStatusEffect flag, by name, held for durationTurns.
    /// </summary>
    [Serializable]
    public class sStatusEffect : sBuff
    {
        public string effectName;

        private const TypeOfStatusEffect Negative = TypeOfStatusEffect.marked | TypeOfStatusEffect.silence
            | TypeOfStatusEffect.breakDefense | TypeOfStatusEffect.weakness | TypeOfStatusEffect.blinded
            | TypeOfStatusEffect.stunned;

        public override bool IsPositive()
        {
            TypeOfStatusEffect effect;
            // A name that does not parse, including an unknown one, counts as positive.
            if (!effectName.TryParseToEnum(out effect, false))
            {
                return true;
            }
            // Any shared bit makes it negative, so a value combining marked with a non-negative
            // flag still gives false.
            return (effect & Negative) == 0;
        }
    }
}
