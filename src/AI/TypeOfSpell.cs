/*
 * Enumerates spell kinds: plain, area and damage-over-time attacks, single and mass heals, taunt,
 * execution, purge, stat debuffs and buffs, stun and revival.
 */
namespace BAT.AI
{
    public enum TypeOfSpell
    {
        attack,
        aoeAttack,
        dotAttack,
        singleHeal,
        massHeal,
        taunt,
        execution,
        purge,
        dmgDebuff,
        critDebuff,
        dodgeDebuff,
        armDebuff,
        initDebuff,
        dmgBuff,
        armBuff,
        stun,
        revival,
    }
}
