/*
 * Returns the current Unix time in seconds or in milliseconds.
 */
using UnityEngine;

public class CTimeTools : MonoBehaviour {

    public static long GetTimeStamp(bool bflag = true)
    {
        System.TimeSpan ts = System.DateTime.UtcNow - new System.DateTime(1970, 1, 1, 0, 0, 0, 0);
        // Convert.ToInt64 rounds instead of truncating, so 1.6 seconds gives 2.
        return bflag ? System.Convert.ToInt64(ts.TotalSeconds) : System.Convert.ToInt64(ts.TotalMilliseconds);
    }
}
