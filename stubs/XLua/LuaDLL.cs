// Stand-in for xLua's native API (XLua.LuaDLL) and attributes: a small working replacement that hands
// the Lua work on to KeraLua (Lua 5.4). Not xLua's code; only what the scripts and wraps call.
using System;
using KeraLua;

namespace XLua
{
    public enum GenFlag { No = 0 }
    public enum HotfixFlag { Stateless = 0 }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public class LuaCallCSharpAttribute : Attribute { public LuaCallCSharpAttribute(GenFlag flag = GenFlag.No) { } }
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public class HotfixAttribute : Attribute { public HotfixAttribute(HotfixFlag flag = HotfixFlag.Stateless) { } }
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public class CSharpCallLuaAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)]
    public class MonoPInvokeCallbackAttribute : Attribute { public MonoPInvokeCallbackAttribute(Type type) { } }

    public enum LuaTypes { LUA_TNONE = -1, LUA_TNIL = 0, LUA_TBOOLEAN, LUA_TLIGHTUSERDATA, LUA_TNUMBER, LUA_TSTRING, LUA_TTABLE, LUA_TFUNCTION, LUA_TUSERDATA, LUA_TTHREAD }
}

namespace XLua.LuaDLL
{
    public delegate int lua_CSFunction(IntPtr L);

    public static class Lua
    {
        static KeraLua.Lua S(IntPtr L) => KeraLua.Lua.FromIntPtr(L);

        public static int lua_gettop(IntPtr L) => S(L).GetTop();
        public static XLua.LuaTypes lua_type(IntPtr L, int index) => (XLua.LuaTypes)(int)S(L).Type(index);
        public static bool lua_isnil(IntPtr L, int index) => S(L).IsNil(index);
        public static bool lua_toboolean(IntPtr L, int index) => S(L).ToBoolean(index);
        public static double lua_tonumber(IntPtr L, int index) => S(L).ToNumber(index);
        public static string lua_tostring(IntPtr L, int index) => S(L).IsStringOrNumber(index) ? S(L).ToString(index, false) : null;
        public static int xlua_tointeger(IntPtr L, int index) => S(L).IsInteger(index) ? (int)S(L).ToInteger(index) : (int)S(L).ToNumber(index);
        public static void lua_pushboolean(IntPtr L, bool value) => S(L).PushBoolean(value);
        public static void lua_pushnumber(IntPtr L, double value) => S(L).PushNumber(value);
        public static void lua_pushstring(IntPtr L, string value) { if (value == null) S(L).PushNil(); else S(L).PushString(value); }
        public static void lua_pushstring(IntPtr L, byte[] value) { if (value == null) S(L).PushNil(); else S(L).PushBuffer(value); }
        public static void xlua_pushinteger(IntPtr L, int value) => S(L).PushInteger(value);

        /// <summary>
        /// Does not raise: a longjmp through C# frames hangs .NET. It leaves the error marker and the
        /// message as the function's results; the Lua-side wrapper of every C# function raises them.
        /// </summary>
        public static int luaL_error(IntPtr L, string message)
        {
            var s = S(L);
            s.SetTop(0);
            s.GetField(LuaRegistry.Index, ObjectTranslator.ErrorKey);
            s.PushString(message);
            return 2;
        }
    }
}
