// Stand-in for UnityEngine.AndroidJavaObject (Unity engine): there is no Java VM here, so each call is logged and answers the default value
// (a Java object for an object result; the machine's id for android_id).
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
            return Answer<ReturnType>(methodName, args);
        }

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
        {
            Log("CallStatic", methodName, args);
            return Answer<ReturnType>(methodName, args);
        }

        public void CallStatic(string methodName, params object[] args)
        {
            Log("CallStatic", methodName, args);
        }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            Log("GetStatic", fieldName, new object[0]);
            return Answer<FieldType>(fieldName, new object[0]);
        }

        private static T Answer<T>(string member, object[] args)
        {
            if (typeof(T) == typeof(AndroidJavaObject))
            {
                return (T)(object)new AndroidJavaObject(member);
            }
            if (typeof(T) == typeof(string) && System.Array.IndexOf(args, "android_id") >= 0)
            {
                return (T)(object)SystemInfo.deviceUniqueIdentifier;
            }
            return default(T);
        }

        private void Log(string kind, string member, object[] args)
        {
            Debug.LogFormat("[AndroidJava] {0} {1}.{2}({3}): no Java VM", kind, className, member, string.Join(", ", args));
        }
    }
}
