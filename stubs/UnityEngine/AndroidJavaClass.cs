// Stand-in for UnityEngine.AndroidJavaClass (Unity engine): a Java class by name; its calls are logged and answer the default value.
namespace UnityEngine
{
    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
            : base(className)
        {
        }
    }
}
