/*
 * A serializable name and GameObject pair that SetMainLua places in the Lua script table.
 */
using UnityEngine;

[System.Serializable]
public class Injection
{
    public string name;
    public GameObject value;
}
