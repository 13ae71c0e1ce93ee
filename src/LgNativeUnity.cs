/*
 * Reaches a singleton Java object through Unity's Android bridge, which the static constructor
 * fetches and initializes once before first use, and asks it whether SMS is available.
 */
using UnityEngine;

public class LgNativeUnity
{
static AndroidJavaObject _LgNativeUnity;

    static LgNativeUnity()
    {
        EvbeNia.LgBaseClass.DebugLog("Statically initialized class LgNativeUnity");
        // The using disposes only the helper object used to reach the static accessor; the
        // returned instance is kept.
        using ( AndroidJavaObject jo = new AndroidJavaObject("LgExtensions.LgNativeUnity") )
        {
             _LgNativeUnity = jo.CallStatic<AndroidJavaObject>("instance");
        }
        _LgNativeUnity.Call("init");
    }


    public static bool IsSmsAvailable()
    {
        bool ret = false;
        ret = _LgNativeUnity.Call<bool>("IsSmsAvailable");
        return ret;
    }

}
