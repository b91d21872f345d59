/*
 * Achievement goal kinds; TypeOfQuest declares the same member names.
 */
namespace BAT.Challenges
{
    public enum TypeOfAchievement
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
