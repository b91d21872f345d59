// Stand-in for UnityEngine.ExecuteInEditMode (Unity engine): runs a behaviour in the editor too; no effect here.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ExecuteInEditMode : Attribute
    {
    }
}
