using System;
using System.Collections.Generic;

namespace BAT
{
    /// <summary>
    /// A dialog of the missions config: its replicas in the order they are spoken.
    /// </summary>
    [Serializable]
    public class sDialog : ISData
    {
        public string dialogId;
        public List<sDialogReplica> replicas = new List<sDialogReplica>();
    }
}
