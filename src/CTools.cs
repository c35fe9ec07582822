/*
 * Helpers that place a UI prefab under a parent and convert between DateTime and Unix seconds.
 */
using System;
using UnityEngine;

public class CTools
{
    static readonly DateTime m_UnixStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    /// <summary>
    /// 在层级对象下实例化界面预设, 保留预设名字
    /// </summary>
    public static GameObject addUIChild(GameObject prefab, GameObject parent, Action<GameObject> callback)
    {
        GameObject obj = UnityEngine.Object.Instantiate(prefab, parent.transform);
        // Instantiate appends "(Clone)" to the name; restoring the prefab name keeps lookups by
        // name working.
        obj.name = prefab.name;
        if (callback != null)
        {
            callback(obj);
        }
        return obj;
    }

    /// <summary>
    /// 时间转 Unix 秒
    /// </summary>
    public static long ConvertDateTimeToUtc(DateTime time)
    {
        // ToUniversalTime treats an Unspecified kind as local time. The cast drops fractions, so
        // 00:01:30.9 UTC on 1970-01-01 gives 90.
        return (long)(time.ToUniversalTime() - m_UnixStart).TotalSeconds;
    }

    /// <summary>
    /// Unix 秒转本地时间
    /// </summary>
    public static DateTime ConvertUtcToDateTime(string utc)
    {
        return m_UnixStart.AddSeconds(long.Parse(utc)).ToLocalTime();
    }
}
