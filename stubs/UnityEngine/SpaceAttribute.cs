// Stand-in for UnityEngine.SpaceAttribute (Unity engine): inspector spacing above a field; no effect here.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class SpaceAttribute : Attribute
    {
    }
}
