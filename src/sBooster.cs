using System;
using System.Collections.Generic;

namespace BAT
{
    /// <summary>
    /// A booster: guaranteed cards, plus quantity random cards rolled on the drop chances of the
    /// player's power level (perPowerLevel is indexed by power level), spread over at most
    /// maxTypes different items.
    /// </summary>
    [Serializable]
    public class sBooster : ISData
    {
        public string boosterId;
        public sGuaranteedQuantity guaranteedDrop = new sGuaranteedQuantity();
        public int quantity;
        public int maxTypes;
        public List<sBoosterQuantity> perPowerLevel = new List<sBoosterQuantity>();
    }
}
