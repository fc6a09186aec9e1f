using System.Runtime.InteropServices;

public class Appirater
{
#if !UNITY_EDITOR && UNITY_ANDROID
    [DllImport ("javabridge")]
    private static extern void initAppirater();
#endif

    public static void OnAppLaunched()
    {
#if !UNITY_EDITOR && UNITY_ANDROID
        if (JNIUtils.RunningOnAndroid())
        {
            initAppirater();
        }
#endif
    }
}
