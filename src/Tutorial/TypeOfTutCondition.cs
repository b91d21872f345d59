/*
 * Kinds of game state a tutorial condition can test, such as scene, combat turn or GUI screen.
 */
namespace BAT.Tutorial
{
    public enum TypeOfTutCondition
    {
        scene,
        combatTurn,
        missionModuleId,
        missionModuleType,
        activeCharacter,
        mission,
        missionState,
        finishedModuleType,
        finishedModuleId,
        guiScreen
    }
}
