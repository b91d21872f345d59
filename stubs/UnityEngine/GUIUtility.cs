// Stand-in for UnityEngine.GUIUtility (Unity engine): the copy buffer as a plain string inside this process.
namespace UnityEngine
{
    public static class GUIUtility
    {
        public static string systemCopyBuffer { get; set; } = string.Empty;
    }
}
