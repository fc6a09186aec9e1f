// Stand-in for the Unity engine's AndroidJavaObject and AndroidJavaClass.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Java objects exist only on Android. Application.platform is a desktop value here and every use in the game
    /// sits behind a check of it, so these are never reached: the constructors throw, the calls return default.
    /// </summary>
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args)
        {
            throw new PlatformNotSupportedException("Android Java classes exist only on Android: " + className);
        }

        protected AndroidJavaObject()
        {
        }

        public T Call<T>(string methodName, params object[] args) { return default(T); }
        public void Call(string methodName, params object[] args) { }
        public T Get<T>(string fieldName) { return default(T); }
        public T CallStatic<T>(string methodName, params object[] args) { return default(T); }
        public void CallStatic(string methodName, params object[] args) { }
        public T GetStatic<T>(string fieldName) { return default(T); }
        public IntPtr GetRawClass() { return IntPtr.Zero; }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
        {
            throw new PlatformNotSupportedException("Android Java classes exist only on Android: " + className);
        }
    }
}
