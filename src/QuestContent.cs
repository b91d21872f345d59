/*
 * Serializable dungeon length and difficulty scales, each ordered from smallest to largest.
 */
namespace BAT {

    [System.Serializable]
    public enum TypeOfDungeonLength
    {
        shortLength,
        middleLength,
        longLength
    }

    [System.Serializable]
    public enum TypeOfDungeonDifficulty
    {
        easy,
        medium,
        hard
    }
}
