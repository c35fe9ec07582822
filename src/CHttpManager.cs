/*
 * Keeps the first CHttpManager to run Awake as the static instance; later ones leave it unchanged.
 */
using System.Collections.Generic;
using XLua;

using UnityEngine;
public class CHttpManager : DownLoadManager
{
    public static CHttpManager instance;
    Dictionary<string, string> keys = new Dictionary<string, string>();
    void Awake()
    {
        if (instance == null)
        {
            instance = this;

        }
    }
}
