// Stand-in for UnityEngine.HideInInspector (Unity engine): hides a serialized field in the inspector; no effect here.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }
}
