namespace BAT
{
    /// <summary>
    /// A character and the number of the cell it takes on its battlefield.
    /// </summary>
    public class CharacterPosition
    {
        public CharacterPosition()
        {
        }

        public CharacterPosition(BattleCharacter character, int cellNumber)
        {
            BCharacter = character;
            CellNumber = cellNumber;
        }

        public BattleCharacter BCharacter { get; set; }
        public int CellNumber { get; set; }
    }
}
