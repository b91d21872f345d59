// Stand-in for UnityEngine.AndroidJavaObject (Unity engine): there is no Java VM here, so each call is logged and answers the default value.
namespace UnityEngine
{
    public class AndroidJavaObject
    {
        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
        }

        private readonly string className;

        public ReturnType Call<ReturnType>(string methodName, params object[] args)
        {
            Log("Call", methodName, args);
            return default(ReturnType);
        }

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
        {
            Log("CallStatic", methodName, args);
            return default(ReturnType);
        }

        public void CallStatic(string methodName, params object[] args)
        {
            Log("CallStatic", methodName, args);
        }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            Log("GetStatic", fieldName, new object[0]);
            return default(FieldType);
        }

        private void Log(string kind, string member, object[] args)
        {
            Debug.LogFormat("[AndroidJava] {0} {1}.{2}({3}): no Java VM, default value", kind, className, member, string.Join(", ", args));
        }
    }
}
