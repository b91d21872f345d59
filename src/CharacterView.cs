using Spine.Unity;
using UnityEngine;

namespace BAT
{
    /// <summary>
    /// How a character looks and sounds in battle: its Spine animation names, attack sounds and
    /// the hit effects its attacks put on the targets.
    /// </summary>
    public class CharacterView : MonoBehaviour
    {
        public string IdleAnim = "idle";
        public string HitAnim = "hit";
        public string MainAttackSpineId = "attack";
        public string SpecialAttackSpellId = "special";

        public AudioClip DeathSound;
        public AudioClip MainAttackAudio;
        public AudioClip SpecialAttackAudio;

        public SkeletonDataAsset MainHit;
        public SkeletonDataAsset SpecialHit;
        public bool IsMainHitBelow;
        public bool IsSpecialHitBelow;
        public TypeOfStatusEffectPosition MainHitPosition = TypeOfStatusEffectPosition.body;
        public TypeOfStatusEffectPosition SpecialHitPosition = TypeOfStatusEffectPosition.body;

        /// <summary>
        /// Takes over another view's look (a transformation into that character).
        /// </summary>
        public void CopyView(CharacterView other)
        {
            IdleAnim = other.IdleAnim;
            HitAnim = other.HitAnim;
            MainAttackSpineId = other.MainAttackSpineId;
            SpecialAttackSpellId = other.SpecialAttackSpellId;
            DeathSound = other.DeathSound;
            MainAttackAudio = other.MainAttackAudio;
            SpecialAttackAudio = other.SpecialAttackAudio;
            MainHit = other.MainHit;
            SpecialHit = other.SpecialHit;
            IsMainHitBelow = other.IsMainHitBelow;
            IsSpecialHitBelow = other.IsSpecialHitBelow;
            MainHitPosition = other.MainHitPosition;
            SpecialHitPosition = other.SpecialHitPosition;
        }
    }
}
