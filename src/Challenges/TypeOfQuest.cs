/*
 * Quest goal kinds, declared with the same names and order as TypeOfAchievement.
 */
namespace BAT.Challenges
{
    public enum TypeOfQuest
    {
        killEnemy,
        winMission,
        useCharacter,
        spendEnergy,
        openBooster,
        useConsumable,
        upgradeEquipment
    }
}
