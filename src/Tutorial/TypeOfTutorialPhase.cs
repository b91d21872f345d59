/*
 * Tutorial phase identifiers; declaration order gives mission1 zero and equipment five.
 */
namespace BAT.Tutorial
{
    public enum TypeOfTutorialPhase
    {
        mission1,
        missionSelection1,
        mission2,
        characterSelection,
        intro,
        equipment
    }
}
