namespace BAT
{
    /// <summary>
    /// Affections as equipment effects test them; each value is the TypeOfAffection a
    /// CharacterAttackResult carries, so they compare with CharacterAttackResult.Affection.
    /// </summary>
    public static class TypeOfCharacterAffection
    {
        /// <summary>
        /// An opponent hit by the action.
        /// </summary>
        public const TypeOfAffection damage = TypeOfAffection.affected;
    }
}
