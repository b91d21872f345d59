using System;

namespace BAT
{
    /// <summary>
    /// Energy as of sPlayer.updateDate (it regenerates from there up to the maximum), and bonus
    /// energy above the maximum.
    /// </summary>
    [Serializable]
    public class sLifeEnergy : ISData
    {
        public float currentLifeEnergy;
        public int bonusLifeEnergy;
    }
}
