/*
 * Holds a CLuaLoader reference, and in Start falls back to the one on the same GameObject when
 * none was assigned.
 */
using UnityEngine;
using XLua;

[LuaCallCSharp(GenFlag.No)]
[Hotfix(HotfixFlag.Stateless)]
public class CLuaManager : MonoBehaviour
{
    public CLuaLoader m_LuaLoader;

    int m_fix = 10086;



    void Start()
    {
        if(m_LuaLoader == null)
        {
            m_LuaLoader = gameObject.GetComponent<CLuaLoader>();
        }
    }

    void Update()
    {
     
    }

    void InitValue()
    {

    }
}
