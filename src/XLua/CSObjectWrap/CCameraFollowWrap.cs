/*
 * Makes CCameraFollow usable from Lua through xLua. __Register fills the instance-side tables with
 * one method and get/set pairs for five fields, then registers a class table whose only callable
 * entry is a no-argument constructor. Every callback follows the same path. It looks up the
 * ObjectTranslator for the calling state L, takes the target object from stack slot 1, reads or
 * writes one value, and returns how many results it left on the stack. Getters push one value.
 * Setters read the new value from slot 2 and push nothing. A C# exception inside any callback is
 * caught and raised again as a Lua error prefixed with "c# exception:".
 */
using LuaAPI = XLua.LuaDLL.Lua;
using RealStatePtr = System.IntPtr;
using LuaCSFunction = XLua.LuaDLL.lua_CSFunction;

using System;
using XLua;


namespace XLua.CSObjectWrap
{
    public class CCameraFollowWrap 
    {
		/// <summary>
		/// Builds the instance-side tables (methods, getters, setters) first and the class-side
		/// table after. Each string registered here is the key Lua code indexes, so renaming a C#
		/// member leaves the Lua name unchanged until the string is edited too.
		/// </summary>
		public static void __Register(RealStatePtr L)
		{
			// Each callback repeats this lookup from its own L instead of holding on to a
			// translator.
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			System.Type type = typeof(CCameraFollow);
			// The last four arguments are the meta, method, getter and setter counts: 0, 1, 5 and
			// 5 here, matching the RegisterFunc calls below. Adding or removing an exposed member
			// means updating these numbers as well.
			Utils.BeginObjectRegister(type, L, translator, 0, 1, 5, 5);
			
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "SetOffset", _m_SetOffset);
			
			
			// Getters and setters are registered under the same five names, so each field can be
			// both read and assigned from Lua.
			Utils.RegisterFunc(L, Utils.GETTER_IDX, "m_Football", _g_get_m_Football);
            Utils.RegisterFunc(L, Utils.GETTER_IDX, "m_Target", _g_get_m_Target);
            Utils.RegisterFunc(L, Utils.GETTER_IDX, "m_RotSpeed", _g_get_m_RotSpeed);
            Utils.RegisterFunc(L, Utils.GETTER_IDX, "m_FCamera", _g_get_m_FCamera);
            Utils.RegisterFunc(L, Utils.GETTER_IDX, "isRun", _g_get_isRun);
            
			Utils.RegisterFunc(L, Utils.SETTER_IDX, "m_Football", _s_set_m_Football);
            Utils.RegisterFunc(L, Utils.SETTER_IDX, "m_Target", _s_set_m_Target);
            Utils.RegisterFunc(L, Utils.SETTER_IDX, "m_RotSpeed", _s_set_m_RotSpeed);
            Utils.RegisterFunc(L, Utils.SETTER_IDX, "m_FCamera", _s_set_m_FCamera);
            Utils.RegisterFunc(L, Utils.SETTER_IDX, "isRun", _s_set_isRun);
            
			Utils.EndObjectRegister(type, L, translator, null, null, null, null, null);

			// On the class side, __CreateInstance handles calls on the class table, and the two
			// zeros mean no static getters or setters are registered for this type.
			Utils.BeginClassRegister(type, L, __CreateInstance, 1, 0, 0);
			
			
            
			
			
			
			Utils.EndClassRegister(type, L, translator);
        }
        
		/// <summary>
		/// MonoPInvokeCallback lets the Lua runtime call this static method through a native
		/// function pointer on AOT platforms such as IL2CPP. Every callback in the file carries it.
		/// </summary>
		[MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int __CreateInstance(RealStatePtr L)
        {
            
            try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
				
                // When a table is called through its __call metamethod, Lua passes the table
                // itself as the first argument, so a top of 1 means no constructor arguments.
                // CCameraFollow() builds an instance, while CCameraFollow(x) has top 2 and falls
                // through to the error below.
                if(LuaAPI.lua_gettop(L) == 1)
                {
                    
                    CCameraFollow gen_ret = new CCameraFollow();
                    translator.Push(L, gen_ret);
                    
                    return 1;
                }
                
            }
            catch(Exception gen_e) {
                // The message is the prefix plus the exception's ToString, which includes its
                // stack trace.
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            // Reached only when the argument count is not exactly 1.
            return LuaAPI.luaL_error(L, "invalid arguments to CCameraFollow constructor!");
            
        }
        
		
        
		
        
        
        
        
        
        /// <summary>
        /// Called from Lua as obj:SetOffset(), which places obj in slot 1. Extra arguments are
        /// ignored because nothing past slot 1 is read.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _m_SetOffset(RealStatePtr L)
        {
            
            try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            
                // If slot 1 holds an object of another type, this cast throws and the catch turns
                // it into a Lua error.
                CCameraFollow gen_to_be_invoked = (CCameraFollow)translator.FastGetCSObj(L, 1);
            
            
            
                    
                {
                    gen_to_be_invoked.SetOffset(  );
                    
                    
                    
                    // Returns 0 because SetOffset has no result to hand back to Lua.
                    return 0;
                }
                
            }
            catch(Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        
        
        
        
        
		
		
		
		
        /// <summary>
        /// Each getter pushes exactly one value. The return 1 sits after the try, so it is reached
        /// only when no exception occurred.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _g_get_m_Football(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			
                CCameraFollow gen_to_be_invoked = (CCameraFollow)translator.FastGetCSObj(L, 1);
                translator.Push(L, gen_to_be_invoked.m_Football);
            } catch(Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _g_get_m_Target(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			
                CCameraFollow gen_to_be_invoked = (CCameraFollow)translator.FastGetCSObj(L, 1);
                translator.Push(L, gen_to_be_invoked.m_Target);
            } catch(Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _g_get_m_RotSpeed(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			
                CCameraFollow gen_to_be_invoked = (CCameraFollow)translator.FastGetCSObj(L, 1);
                // The float goes out as a Lua number, so 0.1f reads in Lua as about 0.10000000149
                // rather than exactly 0.1.
                LuaAPI.lua_pushnumber(L, gen_to_be_invoked.m_RotSpeed);
            } catch(Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _g_get_m_FCamera(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			
                CCameraFollow gen_to_be_invoked = (CCameraFollow)translator.FastGetCSObj(L, 1);
                translator.Push(L, gen_to_be_invoked.m_FCamera);
            } catch(Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _g_get_isRun(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			
                CCameraFollow gen_to_be_invoked = (CCameraFollow)translator.FastGetCSObj(L, 1);
                // Pushed as a real Lua boolean, so Lua sees true or false rather than 1 or 0.
                LuaAPI.lua_pushboolean(L, gen_to_be_invoked.isRun);
            } catch(Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }
        
        
        
		
		
		
		
        /// <summary>
        /// Each setter takes the object from slot 1 and the assigned value from slot 2. It returns
        /// 0 because an assignment yields no result.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _s_set_m_Football(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			
                CCameraFollow gen_to_be_invoked = (CCameraFollow)translator.FastGetCSObj(L, 1);
                // The cast enforces the Transform type. A value of another type throws before the
                // assignment, so the field keeps its old value and Lua gets an error.
                gen_to_be_invoked.m_Football = (UnityEngine.Transform)translator.GetObject(L, 2, typeof(UnityEngine.Transform));
            } catch(Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _s_set_m_Target(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			
                CCameraFollow gen_to_be_invoked = (CCameraFollow)translator.FastGetCSObj(L, 1);
                // Unlike the Transform-typed m_Football and m_FCamera, this field expects a
                // GameObject.
                gen_to_be_invoked.m_Target = (UnityEngine.GameObject)translator.GetObject(L, 2, typeof(UnityEngine.GameObject));
            } catch(Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _s_set_m_RotSpeed(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			
                CCameraFollow gen_to_be_invoked = (CCameraFollow)translator.FastGetCSObj(L, 1);
                // lua_tonumber yields 0 for a value that is neither a number nor a numeric string,
                // so obj.m_RotSpeed = nil sets 0 without an error. The double is then narrowed to
                // float: 2.5 stays 2.5, but 1e40 becomes infinity.
                gen_to_be_invoked.m_RotSpeed = (float)LuaAPI.lua_tonumber(L, 2);
            } catch(Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _s_set_m_FCamera(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			
                CCameraFollow gen_to_be_invoked = (CCameraFollow)translator.FastGetCSObj(L, 1);
                gen_to_be_invoked.m_FCamera = (UnityEngine.Transform)translator.GetObject(L, 2, typeof(UnityEngine.Transform));
            } catch(Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _s_set_isRun(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			
                CCameraFollow gen_to_be_invoked = (CCameraFollow)translator.FastGetCSObj(L, 1);
                // lua_toboolean follows Lua truth rules: only nil and false give false, so
                // obj.isRun = 0 sets the field to true.
                gen_to_be_invoked.isRun = LuaAPI.lua_toboolean(L, 2);
            } catch(Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }
        
		
		
		
		
    }
}
