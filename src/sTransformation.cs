using System;
using System.Collections.Generic;

namespace BAT
{
    /// <summary>
    /// A transformation module: the characters that change view.
    /// </summary>
    [Serializable]
    public class sTransformation : ISData
    {
        public string moduleId;
        public List<sTranfromationLink> transformations = new List<sTranfromationLink>();
    }
}
