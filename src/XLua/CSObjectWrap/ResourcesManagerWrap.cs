/*
 * Exposes ResourcesManager to Lua through xLua. __Register puts one C# callback per member into
 * the Lua metatables of the type, and a constructor plus a static `instance` accessor into its
 * class table. Every callback follows the same path: it finds the ObjectTranslator for the Lua
 * state, takes the target object from stack slot 1 where there is one, converts the other Lua
 * arguments, calls the C# member and pushes any result. Any exception is turned into a Lua error
 * carrying the exception text. The callbacks are only reachable from Lua after __Register has run
 * for that state.
 */
using System;
using XLua;
using System.Collections.Generic;
using LuaAPI = XLua.LuaDLL.Lua;
using RealStatePtr = System.IntPtr;


namespace XLua.CSObjectWrap
{
    /// <summary>
    /// Static holder of the Lua-callable wrappers for ResourcesManager; it keeps no state of its
    /// own, and every call gets its translator from the pool by the Lua state pointer.
    /// </summary>
    public class ResourcesManagerWrap
    {
        /// <summary>
        /// Builds the Lua-side view of ResourcesManager in two phases: object registration for
        /// per-instance members, then class registration for the constructor and statics. Each
        /// Begin call must be closed by its matching End call before the next phase starts.
        /// </summary>
        public static void __Register(RealStatePtr L)
        {
			// The translator maps between Lua values and C# objects for this particular Lua state,
			// so it is looked up by L rather than shared globally.
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			System.Type type = typeof(ResourcesManager);
			// The numeric arguments are sizes for the tables being built: 0 metamethods, 19
			// methods, 8 getters and 6 setters. They match the RegisterFunc calls below, so adding
			// or removing a member should update them too.
			Utils.BeginObjectRegister(type, L, translator, 0, 19, 8, 6, -1);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "StartCompareVersion", _m_StartCompareVersion);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "GetLocalVersionInfo", _m_GetLocalVersionInfo);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "GetServerVersion", _m_GetServerVersion);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "DownloadServerResFile", _m_DownloadServerResFile);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "UpdateLocalVersionInfo", _m_UpdateLocalVersionInfo);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "LoadTerritoryInfo", _m_LoadTerritoryInfo);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "LoadHeroInfo", _m_LoadHeroInfo);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "LoadTerritoryLockInfo", _m_LoadTerritoryLockInfo);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "LoadUserMoneyInfo", _m_LoadUserMoneyInfo);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "GetTerritoryLevel", _m_GetTerritoryLevel);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "GetHeroLevel", _m_GetHeroLevel);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "GetTerritoryTime", _m_GetTerritoryTime);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "GetTerritoryLock", _m_GetTerritoryLock);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "GetUserMoney", _m_GetUserMoney);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "SetPlayerMoney", _m_SetPlayerMoney);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "SetTerritoryLevel", _m_SetTerritoryLevel);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "SetHeroLevel", _m_SetHeroLevel);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "SetTerritoryTime", _m_SetTerritoryTime);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "SetTerritoryLock", _m_SetTerritoryLock);
			// GameVersion and GetResURL get a getter but no setter, so Lua can read them but has
			// no registered setter for assigning them.
			Utils.RegisterFunc(L, Utils.GETTER_IDX, "GameVersion", _g_get_GameVersion);
			Utils.RegisterFunc(L, Utils.GETTER_IDX, "GetResURL", _g_get_GetResURL);
			Utils.RegisterFunc(L, Utils.GETTER_IDX, "m_Version", _g_get_m_Version);
			Utils.RegisterFunc(L, Utils.GETTER_IDX, "m_ServerVersion", _g_get_m_ServerVersion);
			Utils.RegisterFunc(L, Utils.GETTER_IDX, "m_isVesion", _g_get_m_isVesion);
			Utils.RegisterFunc(L, Utils.GETTER_IDX, "m_isNeedDownLoadBigVersion", _g_get_m_isNeedDownLoadBigVersion);
			Utils.RegisterFunc(L, Utils.GETTER_IDX, "m_DownLoadABInfo", _g_get_m_DownLoadABInfo);
			Utils.RegisterFunc(L, Utils.GETTER_IDX, "m_Callback", _g_get_m_Callback);
			// Setters exist for the six m_ fields that also have getters, and the names must match
			// the getter names for reads and writes to hit the same member.
			Utils.RegisterFunc(L, Utils.SETTER_IDX, "m_Version", _s_set_m_Version);
			Utils.RegisterFunc(L, Utils.SETTER_IDX, "m_ServerVersion", _s_set_m_ServerVersion);
			Utils.RegisterFunc(L, Utils.SETTER_IDX, "m_isVesion", _s_set_m_isVesion);
			Utils.RegisterFunc(L, Utils.SETTER_IDX, "m_isNeedDownLoadBigVersion", _s_set_m_isNeedDownLoadBigVersion);
			Utils.RegisterFunc(L, Utils.SETTER_IDX, "m_DownLoadABInfo", _s_set_m_DownLoadABInfo);
			Utils.RegisterFunc(L, Utils.SETTER_IDX, "m_Callback", _s_set_m_Callback);
			// The null arguments pass no extra index handlers, so only the members registered
			// above are visible on instances.
			Utils.EndObjectRegister(type, L, translator, null, null,
			    null, null, null);

			// __CreateInstance becomes the constructor, so calling the class table from Lua runs
			// it. The counts size the class tables for the single static `instance` getter and
			// setter.
			Utils.BeginClassRegister(type, L, __CreateInstance, 1, 1, 1);
			Utils.RegisterFunc(L, Utils.GETTER_IDX, "instance", _g_get_instance);
            
			Utils.RegisterFunc(L, Utils.SETTER_IDX, "instance", _s_set_instance);
			Utils.EndClassRegister(type, L, translator);
        }
        
		/// <summary>
		/// Constructor callback. It accepts only the parameterless form and pushes the new object
		/// back to Lua as the one return value.
		/// </summary>
		[MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int __CreateInstance(RealStatePtr L)
        {
            try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
				// The class table itself occupies slot 1 when Lua calls it, so a top of 1 means no
				// user arguments. For example, ResourcesManager(5) leaves 2 values on the stack,
				// skips this branch and reaches the error below.
				if(LuaAPI.lua_gettop(L) == 1)
				{
					ResourcesManager __cl_gen_ret = new ResourcesManager();
					translator.Push(L, __cl_gen_ret);
                    
					return 1;
				}
                
            }
            catch(System.Exception __gen_e) {
                // luaL_error raises a Lua error and does not return normally, so the C# exception
                // text, including its stack trace from ToString, surfaces in Lua.
                return LuaAPI.luaL_error(L, "c# exception:" + __gen_e);
            }
            
            // Reached for any argument count other than none, reporting a signature mismatch
            // rather than an exception.
            return LuaAPI.luaL_error(L, "invalid arguments to ResourcesManager constructor!");
            
        }
        
		
        
		/// <summary>
		/// Wrapper for a parameterless void method, so it reads only the object and returns nothing
		/// to Lua.
		/// </summary>
		[MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _m_StartCompareVersion(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            
			    // Slot 1 is the object when Lua uses colon syntax (obj:StartCompareVersion()).
			    // With dot syntax and no arguments, slot 1 holds no ResourcesManager, so the cast
			    // or the call throws and the catch reports it as a Lua error.
			    ResourcesManager __cl_gen_to_be_invoked = (ResourcesManager)translator.FastGetCSObj(L, 1);
            
                
                {
                    
                    __cl_gen_to_be_invoked.StartCompareVersion(  );
                    
                    
                    
                    // The return value is the count of results pushed for Lua, and zero means the
                    // call yields nothing.
                    return 0;
                }
                
            }
            catch(System.Exception __gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + __gen_e);
            }
        }
        
        /// <summary>
        /// Passes a Lua function through as a completion callback. There is no argument-count
        /// check, so extra Lua arguments are ignored.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _m_GetLocalVersionInfo(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            
			    ResourcesManager __cl_gen_to_be_invoked = (ResourcesManager)translator.FastGetCSObj(L, 1);
                
                
                {
                    // GetDelegate turns the Lua value at slot 2 into a System.Action, so the C#
                    // side can invoke the Lua function later.
                    System.Action onFinished = translator.GetDelegate<System.Action>(L, 2);
                    
                    __cl_gen_to_be_invoked.GetLocalVersionInfo( onFinished );
                    
                    
                    
                    return 0;
                }
                
            }
            catch(System.Exception __gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + __gen_e);
            }
        }
        
        /// <summary>
        /// Same shape as GetLocalVersionInfo: the object is at slot 1 and the Action built from
        /// slot 2 is handed to the C# method.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _m_GetServerVersion(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            
			    ResourcesManager __cl_gen_to_be_invoked = (ResourcesManager)translator.FastGetCSObj(L, 1);
                
                
                {
                    System.Action callback = translator.GetDelegate<System.Action>(L, 2);
                    
                    __cl_gen_to_be_invoked.GetServerVersion( callback );
                    
                    
                    
                    return 0;
                }
                
            }
            catch(System.Exception __gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + __gen_e);
            }
        }
        
        /// <summary>
        /// Wrapper for two C# overloads, chosen by how many values Lua passed, since Lua has no
        /// static types to resolve overloads.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _m_DownloadServerResFile(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            
			    ResourcesManager __cl_gen_to_be_invoked = (ResourcesManager)translator.FastGetCSObj(L, 1);
            
            
                // The count includes the object itself. For example, obj:DownloadServerResFile()
                // gives 1, and obj:DownloadServerResFile("x", fn) gives 3.
                int __gen_param_count = LuaAPI.lua_gettop(L);
            
                if(__gen_param_count == 1) 
                {
                    
                    __cl_gen_to_be_invoked.DownloadServerResFile(  );
                    
                    
                    
                    return 0;
                }
                // The three-argument overload needs slot 2 to be nil or a real Lua string, so a
                // number there fails this test even though lua_tostring could convert it. Slot 3
                // must be assignable to Action. Any failure, or a count of 2 or 4, falls through
                // to the error at the end.
                if(__gen_param_count == 3&& (LuaAPI.lua_isnil(L, 2) || LuaTypes.LUA_TSTRING == LuaAPI.lua_type(L, 2))&& translator.Assignable<System.Action>(L, 3)) 
                {
                    string res = LuaAPI.lua_tostring(L, 2);
                    System.Action callback = translator.GetDelegate<System.Action>(L, 3);
                    
                        var gen_ret = __cl_gen_to_be_invoked.DownloadServerResFile( res, callback );
                        // PushAny chooses how to push by the runtime type of the returned value,
                        // and the method then reports one result to Lua.
                        translator.PushAny(L, gen_ret);
                    
                    
                    
                    return 1;
                }
                
            }
            catch(System.Exception __gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + __gen_e);
            }
            // Reached only when neither overload matched. Exceptions inside a matched branch
            // return earlier through the catch.
            return LuaAPI.luaL_error(L, "invalid arguments to ResourcesManager.DownloadServerResFile!");
        }
        
        /// <summary>
        /// Parameterless, void wrapper with the same object-at-slot-1 rule as StartCompareVersion.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _m_UpdateLocalVersionInfo(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            
			    ResourcesManager __cl_gen_to_be_invoked = (ResourcesManager)translator.FastGetCSObj(L, 1);
            
                
                {
                    
                    __cl_gen_to_be_invoked.UpdateLocalVersionInfo(  );
                    
                    
                    
                    return 0;
                }
                
            }
            catch(System.Exception __gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + __gen_e);
            }
        }
        
        /// <summary>
        /// Passes the value at slot 2 as a raw JSON string. No type check is made here, so whatever
        /// lua_tostring yields goes straight to the C# method.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _m_LoadTerritoryInfo(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            
			    ResourcesManager __cl_gen_to_be_invoked = (ResourcesManager)translator.FastGetCSObj(L, 1);
                
                
                {
                    // Reading the argument before the call keeps the Lua stack untouched until the
                    // method runs, and nothing is pushed afterwards.
                    string jsonDataRaw = LuaAPI.lua_tostring(L, 2);
                    
                    __cl_gen_to_be_invoked.LoadTerritoryInfo( jsonDataRaw );
                    
                    
                    
                    return 0;
                }
                
            }
            catch(System.Exception __gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + __gen_e);
            }
        }
        
        /// <summary>
        /// Same single-string pattern as LoadTerritoryInfo, feeding the hero data loader.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _m_LoadHeroInfo(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            
			    ResourcesManager __cl_gen_to_be_invoked = (ResourcesManager)translator.FastGetCSObj(L, 1);
                
                
                {
                    string jsonDataRaw = LuaAPI.lua_tostring(L, 2);
                    
                    __cl_gen_to_be_invoked.LoadHeroInfo( jsonDataRaw );
                    
                    
                    
                    return 0;
                }
                
            }
            catch(System.Exception __gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + __gen_e);
            }
        }
        
        /// <summary>
        /// Same single-string pattern, feeding the territory lock loader.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _m_LoadTerritoryLockInfo(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            
			    ResourcesManager __cl_gen_to_be_invoked = (ResourcesManager)translator.FastGetCSObj(L, 1);
                
                
                {
                    string jsonDataRaw = LuaAPI.lua_tostring(L, 2);
                    
                    __cl_gen_to_be_invoked.LoadTerritoryLockInfo( jsonDataRaw );
                    
                    
                    
                    return 0;
                }
                
            }
            catch(System.Exception __gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + __gen_e);
            }
        }
        
        /// <summary>
        /// Same single-string pattern, feeding the money loader. Together the four Load wrappers
        /// are the entry points for handing JSON text from Lua to ResourcesManager.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _m_LoadUserMoneyInfo(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            
			    ResourcesManager __cl_gen_to_be_invoked = (ResourcesManager)translator.FastGetCSObj(L, 1);
                
                
                {
                    string jsonDataRaw = LuaAPI.lua_tostring(L, 2);
                    
                    __cl_gen_to_be_invoked.LoadUserMoneyInfo( jsonDataRaw );
                    
                    
                    
                    return 0;
                }
                
            }
            catch(System.Exception __gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + __gen_e);
            }
        }
        
        /// <summary>
        /// Query wrapper: the string key at slot 2 goes in, and the integer result is pushed back
        /// as one Lua value.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _m_GetTerritoryLevel(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            
			    ResourcesManager __cl_gen_to_be_invoked = (ResourcesManager)translator.FastGetCSObj(L, 1);
                
                
                {
                    string id = LuaAPI.lua_tostring(L, 2);
                    
                        var gen_ret = __cl_gen_to_be_invoked.GetTerritoryLevel( id );
                        // xlua_pushinteger pushes the C# int as a Lua integer, so Lua receives an
                        // integer rather than a float.
                        LuaAPI.xlua_pushinteger(L, gen_ret);
                    
                    
                    
                    return 1;
                }
                
            }
            catch(System.Exception __gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + __gen_e);
            }
        }
        
        /// <summary>
        /// Same key-in, integer-out shape as GetTerritoryLevel, for hero levels.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _m_GetHeroLevel(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            
			    ResourcesManager __cl_gen_to_be_invoked = (ResourcesManager)translator.FastGetCSObj(L, 1);
                
                
                {
                    string id = LuaAPI.lua_tostring(L, 2);
                    
                        var gen_ret = __cl_gen_to_be_invoked.GetHeroLevel( id );
                        LuaAPI.xlua_pushinteger(L, gen_ret);
                    
                    
                    
                    return 1;
                }
                
            }
            catch(System.Exception __gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + __gen_e);
            }
        }
        
        /// <summary>
        /// Same key-in, integer-out shape. The time value comes back as an integer, although
        /// SetTerritoryTime takes it in as a string.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _m_GetTerritoryTime(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            
			    ResourcesManager __cl_gen_to_be_invoked = (ResourcesManager)translator.FastGetCSObj(L, 1);
                
                
                {
                    string id = LuaAPI.lua_tostring(L, 2);
                    
                        var gen_ret = __cl_gen_to_be_invoked.GetTerritoryTime( id );
                        LuaAPI.xlua_pushinteger(L, gen_ret);
                    
                    
                    
                    return 1;
                }
                
            }
            catch(System.Exception __gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + __gen_e);
            }
        }
        
        /// <summary>
        /// Key-in, boolean-out. lua_pushboolean gives Lua a real true or false value.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _m_GetTerritoryLock(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            
			    ResourcesManager __cl_gen_to_be_invoked = (ResourcesManager)translator.FastGetCSObj(L, 1);
                
                
                {
                    string id = LuaAPI.lua_tostring(L, 2);
                    
                        var gen_ret = __cl_gen_to_be_invoked.GetTerritoryLock( id );
                        LuaAPI.lua_pushboolean(L, gen_ret);
                    
                    
                    
                    return 1;
                }
                
            }
            catch(System.Exception __gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + __gen_e);
            }
        }
        
        /// <summary>
        /// Key-in, string-out. Money is returned as a Lua string, not a number, so Lua code doing
        /// arithmetic on it relies on Lua's string-to-number coercion.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _m_GetUserMoney(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            
			    ResourcesManager __cl_gen_to_be_invoked = (ResourcesManager)translator.FastGetCSObj(L, 1);
                
                
                {
                    string id = LuaAPI.lua_tostring(L, 2);
                    
                        var gen_ret = __cl_gen_to_be_invoked.GetUserMoney( id );
                        LuaAPI.lua_pushstring(L, gen_ret);
                    
                    
                    
                    return 1;
                }
                
            }
            catch(System.Exception __gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + __gen_e);
            }
        }
        
        /// <summary>
        /// Three string arguments at slots 2 to 4. The amount is read with lua_tostring, so a Lua
        /// number such as 100 arrives as a string in C#.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _m_SetPlayerMoney(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            
			    ResourcesManager __cl_gen_to_be_invoked = (ResourcesManager)translator.FastGetCSObj(L, 1);
                
                
                {
                    string id = LuaAPI.lua_tostring(L, 2);
                    string type = LuaAPI.lua_tostring(L, 3);
                    // Unlike SetTerritoryLevel and SetHeroLevel, the fourth argument here is kept
                    // as a string rather than an integer.
                    string count = LuaAPI.lua_tostring(L, 4);
                    
                    __cl_gen_to_be_invoked.SetPlayerMoney( id, type, count );
                    
                    
                    
                    return 0;
                }
                
            }
            catch(System.Exception __gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + __gen_e);
            }
        }
        
        /// <summary>
        /// The fourth argument is read as an integer, so Lua callers pass a number there. The C#
        /// method receives id, type and that integer in order.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _m_SetTerritoryLevel(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            
			    ResourcesManager __cl_gen_to_be_invoked = (ResourcesManager)translator.FastGetCSObj(L, 1);
                
                
                {
                    string id = LuaAPI.lua_tostring(L, 2);
                    string type = LuaAPI.lua_tostring(L, 3);
                    // xlua_tointeger converts the Lua value at slot 4 to a C# int before the call.
                    int add = LuaAPI.xlua_tointeger(L, 4);
                    
                    __cl_gen_to_be_invoked.SetTerritoryLevel( id, type, add );
                    
                    
                    
                    return 0;
                }
                
            }
            catch(System.Exception __gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + __gen_e);
            }
        }
        
        /// <summary>
        /// Same layout as SetTerritoryLevel: two strings and then an integer count at slot 4.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _m_SetHeroLevel(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            
			    ResourcesManager __cl_gen_to_be_invoked = (ResourcesManager)translator.FastGetCSObj(L, 1);
                
                
                {
                    string id = LuaAPI.lua_tostring(L, 2);
                    string type = LuaAPI.lua_tostring(L, 3);
                    int count = LuaAPI.xlua_tointeger(L, 4);
                    
                    __cl_gen_to_be_invoked.SetHeroLevel( id, type, count );
                    
                    
                    
                    return 0;
                }
                
            }
            catch(System.Exception __gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + __gen_e);
            }
        }
        
        /// <summary>
        /// Two strings: the id, and the time passed as text.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _m_SetTerritoryTime(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            
			    ResourcesManager __cl_gen_to_be_invoked = (ResourcesManager)translator.FastGetCSObj(L, 1);
                
                
                {
                    string id = LuaAPI.lua_tostring(L, 2);
                    string time = LuaAPI.lua_tostring(L, 3);
                    
                    __cl_gen_to_be_invoked.SetTerritoryTime( id, time );
                    
                    
                    
                    return 0;
                }
                
            }
            catch(System.Exception __gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + __gen_e);
            }
        }
        
        /// <summary>
        /// Two strings: an id and a type, with no return value for Lua.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _m_SetTerritoryLock(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            
			    ResourcesManager __cl_gen_to_be_invoked = (ResourcesManager)translator.FastGetCSObj(L, 1);
                
                
                {
                    string id = LuaAPI.lua_tostring(L, 2);
                    string type = LuaAPI.lua_tostring(L, 3);
                    
                    __cl_gen_to_be_invoked.SetTerritoryLock( id, type );
                    
                    
                    
                    return 0;
                }
                
            }
            catch(System.Exception __gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + __gen_e);
            }
        }
        
        
        
        /// <summary>
        /// Static getter with no receiver object. It pushes the current ResourcesManager.instance
        /// and returns it as one value.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _g_get_instance(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			
                translator.Push(L, ResourcesManager.instance);
            } catch(System.Exception __gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + __gen_e);
            }
            
            // This return sits outside the try because the push succeeded by the time control
            // reaches it, leaving exactly one value on the stack.
            return 1;
        }
        
        /// <summary>
        /// Instance getter: Lua's field lookup puts the object at slot 1, and the member value is
        /// pushed as a string.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _g_get_GameVersion(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			    ResourcesManager gen_to_be_invoked = (ResourcesManager)translator.FastGetCSObj(L, 1);
                LuaAPI.lua_pushstring(L, gen_to_be_invoked.GameVersion);
            } catch(System.Exception __gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + __gen_e);
            }
            
            return 1;
        }
        
        /// <summary>
        /// GetResURL is read like a field and pushed as a string, and no setter is registered for
        /// it.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _g_get_GetResURL(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			    ResourcesManager gen_to_be_invoked = (ResourcesManager)translator.FastGetCSObj(L, 1);
                LuaAPI.lua_pushstring(L, gen_to_be_invoked.GetResURL);
            } catch(System.Exception __gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + __gen_e);
            }
            
            return 1;
        }
        
        /// <summary>
        /// Reads m_Version as a string. The matching setter is _s_set_m_Version.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _g_get_m_Version(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			    ResourcesManager gen_to_be_invoked = (ResourcesManager)translator.FastGetCSObj(L, 1);
                LuaAPI.lua_pushstring(L, gen_to_be_invoked.m_Version);
            } catch(System.Exception __gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + __gen_e);
            }
            
            return 1;
        }
        
        /// <summary>
        /// Reads m_ServerVersion, which pairs with m_Version for version comparison on the C# side.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _g_get_m_ServerVersion(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			    ResourcesManager gen_to_be_invoked = (ResourcesManager)translator.FastGetCSObj(L, 1);
                LuaAPI.lua_pushstring(L, gen_to_be_invoked.m_ServerVersion);
            } catch(System.Exception __gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + __gen_e);
            }
            
            return 1;
        }
        
        /// <summary>
        /// Pushes the C# bool as a Lua boolean.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _g_get_m_isVesion(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			    ResourcesManager gen_to_be_invoked = (ResourcesManager)translator.FastGetCSObj(L, 1);
                LuaAPI.lua_pushboolean(L, gen_to_be_invoked.m_isVesion);
            } catch(System.Exception __gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + __gen_e);
            }
            
            return 1;
        }
        
        /// <summary>
        /// Same boolean push as m_isVesion.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _g_get_m_isNeedDownLoadBigVersion(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			    ResourcesManager gen_to_be_invoked = (ResourcesManager)translator.FastGetCSObj(L, 1);
                LuaAPI.lua_pushboolean(L, gen_to_be_invoked.m_isNeedDownLoadBigVersion);
            } catch(System.Exception __gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + __gen_e);
            }
            
            return 1;
        }
        
        /// <summary>
        /// The dictionary is pushed through the translator as a C# object, not converted into a Lua
        /// table.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _g_get_m_DownLoadABInfo(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			    ResourcesManager gen_to_be_invoked = (ResourcesManager)translator.FastGetCSObj(L, 1);
                translator.Push(L, gen_to_be_invoked.m_DownLoadABInfo);
            } catch(System.Exception __gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + __gen_e);
            }
            
            return 1;
        }
        
        /// <summary>
        /// Pushes the stored System.Action through the translator as a C# object.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _g_get_m_Callback(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			    ResourcesManager gen_to_be_invoked = (ResourcesManager)translator.FastGetCSObj(L, 1);
                translator.Push(L, gen_to_be_invoked.m_Callback);
            } catch(System.Exception __gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + __gen_e);
            }
            
            return 1;
        }
        
        
        
        /// <summary>
        /// Static setter: with no receiver, the new value sits at slot 1, not slot 2.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _s_set_instance(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			
                // GetObject converts slot 1 to a ResourcesManager. The cast throws if the result
                // has another type, and the catch turns that into a Lua error.
                ResourcesManager.instance = (ResourcesManager)translator.GetObject(L, 1, typeof(ResourcesManager));
            } catch(System.Exception __gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + __gen_e);
            }
            
            return 0;
        }
        
        /// <summary>
        /// Instance setters take the object at slot 1 and the new value at slot 2.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _s_set_m_Version(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			    ResourcesManager gen_to_be_invoked = (ResourcesManager)translator.FastGetCSObj(L, 1);
                // The value at slot 2 is stored exactly as lua_tostring returns it.
                gen_to_be_invoked.m_Version = LuaAPI.lua_tostring(L, 2);
            } catch(System.Exception __gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + __gen_e);
            }
            
            return 0;
        }
        
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _s_set_m_ServerVersion(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			    ResourcesManager gen_to_be_invoked = (ResourcesManager)translator.FastGetCSObj(L, 1);
                gen_to_be_invoked.m_ServerVersion = LuaAPI.lua_tostring(L, 2);
            } catch(System.Exception __gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + __gen_e);
            }
            
            return 0;
        }
        
        /// <summary>
        /// Uses Lua truthiness for the new value.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _s_set_m_isVesion(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			    ResourcesManager gen_to_be_invoked = (ResourcesManager)translator.FastGetCSObj(L, 1);
                // lua_toboolean gives false only for nil and false, so assigning 0 or "" from Lua
                // stores true.
                gen_to_be_invoked.m_isVesion = LuaAPI.lua_toboolean(L, 2);
            } catch(System.Exception __gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + __gen_e);
            }
            
            return 0;
        }
        
        /// <summary>
        /// Same truthiness rule as m_isVesion: any value other than nil or false becomes true.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _s_set_m_isNeedDownLoadBigVersion(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			    ResourcesManager gen_to_be_invoked = (ResourcesManager)translator.FastGetCSObj(L, 1);
                // For example, obj.m_isNeedDownLoadBigVersion = nil stores false, while = 0 stores
                // true.
                gen_to_be_invoked.m_isNeedDownLoadBigVersion = LuaAPI.lua_toboolean(L, 2);
            } catch(System.Exception __gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + __gen_e);
            }
            
            return 0;
        }
        
        /// <summary>
        /// Replaces the whole dictionary reference rather than editing entries.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _s_set_m_DownLoadABInfo(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			    ResourcesManager gen_to_be_invoked = (ResourcesManager)translator.FastGetCSObj(L, 1);
                // GetObject converts slot 2 to the exact generic dictionary type. The cast fails
                // for any other type and is reported through the catch.
                gen_to_be_invoked.m_DownLoadABInfo = (System.Collections.Generic.Dictionary<string, ABCacheInfo>)translator.GetObject(L, 2, typeof(System.Collections.Generic.Dictionary<string, ABCacheInfo>));
            } catch(System.Exception __gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + __gen_e);
            }
            
            return 0;
        }
        
        /// <summary>
        /// Replaces the stored callback, so any earlier delegate in m_Callback is no longer held by
        /// this field.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _s_set_m_Callback(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			    ResourcesManager gen_to_be_invoked = (ResourcesManager)translator.FastGetCSObj(L, 1);
                // GetDelegate builds a System.Action from the Lua value at slot 2, so a Lua
                // function can be stored here and called later from C#.
                gen_to_be_invoked.m_Callback = translator.GetDelegate<System.Action>(L, 2);
            } catch(System.Exception __gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + __gen_e);
            }
            
            // Setters push nothing, so they report zero results to Lua.
            return 0;
        }
    }
}
