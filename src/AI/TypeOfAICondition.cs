/*
 * Kinds of check an AI condition can make: health and vitality bounds, buffs and status, combat
 * values and chances, class, turn and unit counts.
 */
namespace BAT.AI {
	public enum TypeOfAICondition {
		minHealth,
		maxHealth,
		minVitality,
		maxVitality,
		maxDamage,
		debuffed,
		buffed,
		statusEffect,
        hasSame,
        canBeKilledNow,
        subtractPercentOfHealth,
        initiativeValue,
        damageValue,
		defenseValue,
		healthValue,
		healthPercent,
		resistChance,
		dodgeChance,
		critChance,
        charClass,
        turn,
        allyCount,
        enemyCount,
        deadAllyCount
	}
}
