/*
 * Makes CLuaManager usable from Lua through a no-argument constructor and one read/write field
 * that holds a CLuaLoader. Registration puts only that getter and setter on the instance side and
 * only the constructor on the class side; no methods or static members are exposed. Through this
 * field, a script can reach a manager's loader and then use the loader members that CLuaLoaderWrap
 * registers.
 */
using LuaAPI = XLua.LuaDLL.Lua;
using RealStatePtr = System.IntPtr;
using LuaCSFunction = XLua.LuaDLL.lua_CSFunction;

using System;
using XLua;


namespace XLua.CSObjectWrap
{
    public class CLuaManagerWrap 
    {
		public static void __Register(RealStatePtr L)
		{
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			System.Type type = typeof(CLuaManager);
			// The counts 0, 0, 1 and 1 mean no metamethods, no methods, one getter and one setter.
			Utils.BeginObjectRegister(type, L, translator, 0, 0, 1, 1);
			
			
			
			
			Utils.RegisterFunc(L, Utils.GETTER_IDX, "m_LuaLoader", _g_get_m_LuaLoader);
            
			Utils.RegisterFunc(L, Utils.SETTER_IDX, "m_LuaLoader", _s_set_m_LuaLoader);
            
			Utils.EndObjectRegister(type, L, translator, null, null, null, null, null);

			Utils.BeginClassRegister(type, L, __CreateInstance, 1, 0, 0);
			
			
            
			
			
			
			Utils.EndClassRegister(type, L, translator);
        }
        
		[MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int __CreateInstance(RealStatePtr L)
        {
            
            try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
				
                // Slot 1 is the class table itself, so a top of exactly 1 means CLuaManager() was
                // called with no arguments.
                if(LuaAPI.lua_gettop(L) == 1)
                {
                    
                    CLuaManager gen_ret = new CLuaManager();
                    translator.Push(L, gen_ret);
                    
                    return 1;
                }
                
            }
            catch(Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return LuaAPI.luaL_error(L, "invalid arguments to CLuaManager constructor!");
            
        }
        
		
        
		
        
        
        
        
        
        
		
		
		
		
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _g_get_m_LuaLoader(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			
                CLuaManager gen_to_be_invoked = (CLuaManager)translator.FastGetCSObj(L, 1);
                // Pushes whatever loader the manager currently holds, as it is at the time of the
                // read.
                translator.Push(L, gen_to_be_invoked.m_LuaLoader);
            } catch(Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }
        
        
		
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _s_set_m_LuaLoader(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			
                CLuaManager gen_to_be_invoked = (CLuaManager)translator.FastGetCSObj(L, 1);
                // Slot 2 must yield a CLuaLoader, such as one created in Lua with CLuaLoader().
                // Any other type fails the cast and raises a Lua error, leaving the field
                // unchanged.
                gen_to_be_invoked.m_LuaLoader = (CLuaLoader)translator.GetObject(L, 2, typeof(CLuaLoader));
            } catch(Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }
        
		
		
		
		
    }
}
