/*
 * Makes CLuaLoader usable from Lua. It exposes instance methods that take a path string, get/set
 * access to the injections array, a no-argument constructor, and static get/set access to the
 * shared luaEnv field on the class table. Instance callbacks read the loader from stack slot 1 and
 * any argument from slot 2. The static luaEnv accessors read no object, and the static setter
 * takes its value from slot 1. MyLoader is the only callback returning two values, because its
 * path parameter is passed by ref and the path as it stands after the call is returned along with
 * the bytes. C# exceptions in any callback become Lua errors.
 */
using LuaAPI = XLua.LuaDLL.Lua;
using RealStatePtr = System.IntPtr;
using LuaCSFunction = XLua.LuaDLL.lua_CSFunction;

using System;
using XLua;


namespace XLua.CSObjectWrap
{
    public class CLuaLoaderWrap 
    {
		public static void __Register(RealStatePtr L)
		{
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			System.Type type = typeof(CLuaLoader);
			// The counts 0, 4, 1 and 1 cover the four methods plus the injections getter and
			// setter. luaEnv is not counted here because it is static.
			Utils.BeginObjectRegister(type, L, translator, 0, 4, 1, 1);
			
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "SetMainLua", _m_SetMainLua);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "MyLoader", _m_MyLoader);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "LoaderLua", _m_LoaderLua);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "LoaderUpdateLua", _m_LoaderUpdateLua);
			
			
			Utils.RegisterFunc(L, Utils.GETTER_IDX, "injections", _g_get_injections);
            
			Utils.RegisterFunc(L, Utils.SETTER_IDX, "injections", _s_set_injections);
            
			Utils.EndObjectRegister(type, L, translator, null, null, null, null, null);

			// The class-side counts are 1, 1 and 1. The single static getter and setter below are
			// for luaEnv, so Lua reaches that field on the class table as CLuaLoader.luaEnv.
			Utils.BeginClassRegister(type, L, __CreateInstance, 1, 1, 1);
			
			
            
			
			
            
            Utils.RegisterFunc(L, Utils.GETTER_IDX, "luaEnv", _g_get_luaEnv);
            
			Utils.RegisterFunc(L, Utils.SETTER_IDX, "luaEnv", _s_set_luaEnv);
            
			
			Utils.EndClassRegister(type, L, translator);
        }
        
		[MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int __CreateInstance(RealStatePtr L)
        {
            
            try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
				
                // The class itself fills slot 1, so CLuaLoader() creates a loader and any added
                // argument leads to the error below.
                if(LuaAPI.lua_gettop(L) == 1)
                {
                    
                    CLuaLoader gen_ret = new CLuaLoader();
                    translator.Push(L, gen_ret);
                    
                    return 1;
                }
                
            }
            catch(Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return LuaAPI.luaL_error(L, "invalid arguments to CLuaLoader constructor!");
            
        }
        
		
        
		
        
        
        
        
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _m_SetMainLua(RealStatePtr L)
        {
            
            try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            
                CLuaLoader gen_to_be_invoked = (CLuaLoader)translator.FastGetCSObj(L, 1);
            
            
            
                    
                {
                    // SetMainLua takes nothing from Lua and returns nothing, so a call with extra
                    // arguments still succeeds.
                    gen_to_be_invoked.SetMainLua(  );
                    
                    
                    
                    return 0;
                }
                
            }
            catch(Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _m_MyLoader(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            
                CLuaLoader gen_to_be_invoked = (CLuaLoader)translator.FastGetCSObj(L, 1);
                
            
                // The path comes from slot 2 as a string. lua_tostring converts a number in that
                // slot, so loader:MyLoader(5) passes "5".
                string _filepath = LuaAPI.lua_tostring(L, 2);
                
				
			    
			    {
				    
                    // Because the argument is passed by ref, MyLoader can rewrite the path. The
                    // value after the call, not the one passed in, is what goes back as the second
                    // result.
                    byte[] gen_ret = gen_to_be_invoked.MyLoader( ref _filepath );
                    // The byte array is pushed as a Lua string holding those raw bytes.
                    LuaAPI.lua_pushstring(L, gen_ret);
                    LuaAPI.lua_pushstring(L, _filepath);
                    
                    
                    
                    // Two results, in order: the bytes, then the path, as in local data, path =
                    // loader:MyLoader(p).
                    return 2;
                }
                
            } catch(Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        /// <summary>
        /// LoaderLua and LoaderUpdateLua have the same shape: one string read from slot 2 and no
        /// results returned.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _m_LoaderLua(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            
                CLuaLoader gen_to_be_invoked = (CLuaLoader)translator.FastGetCSObj(L, 1);
                
            
                string _filepath = LuaAPI.lua_tostring(L, 2);
                
            
            
                    
                {
                    gen_to_be_invoked.LoaderLua( _filepath );
                    
                    
                    
                    return 0;
                }
                
            } catch(Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _m_LoaderUpdateLua(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            
                CLuaLoader gen_to_be_invoked = (CLuaLoader)translator.FastGetCSObj(L, 1);
                
            
                string _filepath = LuaAPI.lua_tostring(L, 2);
                
            
            
                    
                {
                    gen_to_be_invoked.LoaderUpdateLua( _filepath );
                    
                    
                    
                    return 0;
                }
                
            } catch(Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        
        
        
		
		
        
		
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _g_get_luaEnv(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			
                // Reading a static field takes no object from the stack. The current
                // CLuaLoader.luaEnv is pushed whichever way it is reached.
                translator.Push(L, CLuaLoader.luaEnv);
            } catch(Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _g_get_injections(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			
                CLuaLoader gen_to_be_invoked = (CLuaLoader)translator.FastGetCSObj(L, 1);
                translator.Push(L, gen_to_be_invoked.injections);
            } catch(Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }
        
        
		
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _s_set_luaEnv(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			
                // A static setter has no self on the stack, so the new value sits in slot 1, not
                // slot 2 as in the instance setters. Because the field is static, the new value is
                // seen by every CLuaLoader.
                CLuaLoader.luaEnv = (XLua.LuaEnv)translator.GetObject(L, 1, typeof(XLua.LuaEnv));
            } catch(Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _s_set_injections(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			
                CLuaLoader gen_to_be_invoked = (CLuaLoader)translator.FastGetCSObj(L, 1);
                // The value must come back from GetObject as an Injection[]. Anything else fails
                // the cast and raises a Lua error, leaving the field as it was.
                gen_to_be_invoked.injections = (Injection[])translator.GetObject(L, 2, typeof(Injection[]));
            } catch(Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }
        
		
		
		
		
    }
}
