/*
 * Tutorial identifiers: string constants for the numbered main steps, with a phase end marker
 * after each of the first three groups, and an enum of soft tutorial steps.
 */
namespace BAT.Tutorial
{
    public static class TutorialSteps
    {
        /// <summary>
        /// Names carry the step number, but values hold only the topic string.
        /// </summary>
        public const string st_1_batIntro = "batIntro";
        public const string st_2_billMain = "billMain";
        public const string st_3_billSpecial = "billSpecial";
        public const string st_4_tedSpecial = "tedSpecial";
        public const string phase_1_end = "phase1End";

        public const string st_5_selectCharacter = "selectCharacter";
        public const string st_6_characterSpecialHint = "characterSpecialHint";

        public const string st_7_selectShaman = "selectShaman";
        public const string st_8_spellPointHint = "spellPointHint";
        public const string phase_2_end = "phase2End";

        /// <summary>
        /// Meta step values, unlike the others, keep a numeric suffix.
        /// </summary>
        public const string st_9_meta_1 = "meta_1";
        public const string st_10_buffHint = "buffHint";
        public const string phase_3_end = "phase3End";

        /// <summary>
        /// No phase end marker follows this last group.
        /// </summary>
        public const string st_11_meta_2 = "meta_2";
        public const string st_12_phoneUpgrade = "phoneUpgrade";
    }

    public enum TypeOfSoftTutStep
    {
        EquipmentsScreen,
        ConsumableShop,
        UseConsumable,
        BuyBooster,
        FourthCommandSlot
    }
}
