/*
 * The amount held of one quest item, as listed in sPlayer.questItems.
 */
using System;

namespace BAT
{
    [Serializable]
    public class sQuestItem : ISData
    {
        public string questItemId;
        public int questItemAmount;
    }
}
