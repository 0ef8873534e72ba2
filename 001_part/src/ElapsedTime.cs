/*
 * Reports elapsed time through one static call, reading a native plugin on iOS and Android and
 * Unity's clock elsewhere.
 */
using UnityEngine;

public class ElapsedTime
{

    [System.Runtime.InteropServices.DllImport ("TimePlugin")]
        private static extern double _GetElapsedTime ();

    private ElapsedTime() {}

    public static double getTime() {
        if (Application.platform == RuntimePlatform.IPhonePlayer) {
            return _GetElapsedTime ();
        }else if (Application.platform == RuntimePlatform.Android) {
            return _GetElapsedTime();
        }
        // Time.time is in seconds, so 1.5 becomes 1500.0 milliseconds.
        return Time.time*1000.0;
    }
}
