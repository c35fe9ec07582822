// Stand-in for xLua (XLua): LuaEnv, LuaTable, ObjectTranslator and Utils, a small working replacement
// that hands the Lua work on to KeraLua (Lua 5.4). Not xLua's code; only what the scripts and the
// generated wraps in src/XLua/CSObjectWrap call. A type's wrap is found by its name and registered
// when the type is first pushed or first named under CS; a type without a wrap is reached by reflection.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.InteropServices;
using KeraLua;
using XLua.LuaDLL;
using LuaAPI = XLua.LuaDLL.Lua;

namespace XLua
{
    public class LuaException : Exception
    {
        public LuaException(string message) : base(message) { }
    }

    /// <summary>
    /// This LuaEnv has no Dispose, unlike xLua's. The Lua state and its entry in the static
    /// translator pool stay alive for the whole process.
    /// </summary>
    public class LuaEnv
    {
        public delegate byte[] CustomLoader(ref string filepath);

        internal readonly KeraLua.Lua L;
        internal readonly ObjectTranslator translator;
        readonly List<CustomLoader> m_Loaders = new List<CustomLoader>();

        const string Init = @"
local ERR, import, loadcs, log = ...
local pack, unpack, error, setmetatable, rawset, tostring = table.pack, table.unpack, error, setmetatable, rawset, tostring
local function wrap(f)
  return function(...)
    local r = pack(f(...))
    if r[1] == ERR then error(r[2], 2) end
    return unpack(r, 1, r.n)
  end
end
import, loadcs, log = wrap(import), wrap(loadcs), wrap(log)
local function objmeta(meta, methods, getters, setters)
  meta.__index = function(self, k)
    local m = methods[k]
    if m ~= nil then return m end
    local g = getters[k]
    if g ~= nil then return g(self) end
  end
  meta.__newindex = function(self, k, v)
    local s = setters[k]
    if s == nil then error('no writable member ' .. tostring(k), 2) end
    s(self, v)
  end
end
local function clsmeta(cls, methods, getters, setters, ctor)
  setmetatable(cls, {
    __call = function(...) return ctor(...) end,
    __index = function(t, k)
      local m = methods[k]
      if m ~= nil then return m end
      local g = getters[k]
      if g ~= nil then return g() end
    end,
    __newindex = function(t, k, v)
      local s = setters[k]
      if s == nil then rawset(t, k, v) else s(v) end
    end })
end
local function ns(path)
  return setmetatable({}, { __index = function(t, k)
    local full = path and (path .. '.' .. k) or k
    local v = import(full)
    if v == nil then v = ns(full) end
    rawset(t, k, v)
    return v
  end })
end
CS = ns(nil)
print = function(...)
  local t = pack(...)
  for i = 1, t.n do t[i] = tostring(t[i]) end
  log(table.concat(t, '\t', 1, t.n))
end
table.insert(package.searchers, 2, function(name)
  local code, path = loadcs(name)
  if code == nil then return '\n\tno C# loader found ' .. name end
  local f, err = load(code, '@' .. path)
  if f == nil then error(err, 2) end
  return f, path
end)
return wrap, objmeta, clsmeta";

        public LuaEnv()
        {
            L = new KeraLua.Lua(true);
            translator = new ObjectTranslator(this);
            ObjectTranslatorPool.Instance.Add(L.Handle, translator);
            L.NewTable();
            L.SetField((int)LuaRegistry.Index, ObjectTranslator.ErrorKey);
            // The userdata cache is an ordinary table here. In xLua it is weak-valued, so a cached
            // userdata can be collected once Lua stops using it; here it stays reachable.
            L.NewTable();
            L.SetField((int)LuaRegistry.Index, ObjectTranslator.CacheKey);
            L.NewTable();
            L.SetField((int)LuaRegistry.Index, ObjectTranslator.FunctionsKey);
            if (L.LoadString(Init, "xlua") != LuaStatus.OK) throw new LuaException(L.ToString(-1));
            L.GetField(LuaRegistry.Index, ObjectTranslator.ErrorKey);
            L.PushCFunction(ObjectTranslator.Keep(Import));
            L.PushCFunction(ObjectTranslator.Keep(LoadFromLoaders));
            L.PushCFunction(ObjectTranslator.Keep(s => { UnityEngine.Debug.Log(LuaAPI.lua_tostring(s, 1)); return 0; }));
            if (L.PCall(4, 3, 0) != LuaStatus.OK) throw new LuaException(L.ToString(-1));
            L.SetField((int)LuaRegistry.Index, "xlua_clsmeta");
            L.SetField((int)LuaRegistry.Index, "xlua_objmeta");
            L.SetField((int)LuaRegistry.Index, "xlua_wrap");
        }

        int Import(IntPtr state)
        {
            string name = LuaAPI.lua_tostring(state, 1);
            Type type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name, false)).FirstOrDefault(t => t != null);
            if (type == null) return 0;
            translator.PushClass(type);
            return 1;
        }

        int LoadFromLoaders(IntPtr state)
        {
            string name = LuaAPI.lua_tostring(state, 1);
            foreach (var loader in m_Loaders)
            {
                string path = name;
                byte[] code = loader(ref path);
                if (code == null) continue;
                LuaAPI.lua_pushstring(state, code);
                LuaAPI.lua_pushstring(state, path);
                return 2;
            }
            return 0;
        }

        public LuaTable Global
        {
            // Each read takes a new registry reference and returns a new LuaTable, unlike xLua,
            // which returns the one table it made at construction. An instance that is never
            // disposed keeps its reference.
            get { L.RawGetInteger(LuaRegistry.Index, (long)LuaRegistryIndex.Globals); return new LuaTable(L.Ref(LuaRegistry.Index), this); }
        }

        public LuaTable NewTable()
        {
            L.NewTable();
            return new LuaTable(L.Ref(LuaRegistry.Index), this);
        }

        public void AddLoader(CustomLoader loader) => m_Loaders.Add(loader);

        /// <summary>Runs a chunk, in env when one is given; a Lua error comes back as a LuaException with Lua's message.</summary>
        public object[] DoString(string chunk, string chunkName = "chunk", LuaTable env = null)
        {
            int top = L.GetTop();
            if (L.LoadString(chunk, chunkName) != LuaStatus.OK) { string e = L.ToString(-1); L.SetTop(top); throw new LuaException(e); }
            if (env != null) { env.Push(); L.SetUpValue(-2, 1); }
            if (L.PCall(0, -1, 0) != LuaStatus.OK) { string e = L.ToString(-1); L.SetTop(top); throw new LuaException(e); }
            var results = new object[L.GetTop() - top];
            for (int i = 0; i < results.Length; i++) results[i] = translator.GetObject(L.Handle, top + 1 + i, typeof(object));
            L.SetTop(top);
            return results;
        }

        public void Tick() => L.GarbageCollector(LuaGC.Step, 0);
    }

    public class LuaTable : IDisposable
    {
        internal readonly int m_Ref;
        readonly LuaEnv m_Env;
        internal LuaTable(int reference, LuaEnv env) { m_Ref = reference; m_Env = env; }

        internal void Push() => m_Env.L.RawGetInteger(LuaRegistry.Index, m_Ref);

        public void Set<TKey, TValue>(TKey key, TValue value)
        {
            var L = m_Env.L;
            Push();
            m_Env.translator.Push(L.Handle, key);
            m_Env.translator.Push(L.Handle, value);
            L.SetTable(-3);
            L.Pop(1);
        }

        /// <summary>Reads a field through the metatable; a Lua function becomes a delegate of T, nil gives null.</summary>
        public T Get<T>(string key)
        {
            var L = m_Env.L;
            int top = L.GetTop();
            Push();
            L.GetField(-1, key);
            try { return (T)m_Env.translator.GetObject(L.Handle, -1, typeof(T)); }
            finally { L.SetTop(top); }
        }

        public void SetMetaTable(LuaTable metaTable)
        {
            Push();
            metaTable.Push();
            m_Env.L.SetMetaTable(-2);
            m_Env.L.Pop(1);
        }

        /// <summary>
        /// Unlike xLua's LuaTable, this one has no finalizer, so a table that is never disposed
        /// keeps its registry reference.
        /// </summary>
        public void Dispose() => m_Env.L.Unref(LuaRegistry.Index, m_Ref);
    }

    public class ObjectTranslatorPool
    {
        public static readonly ObjectTranslatorPool Instance = new ObjectTranslatorPool();
        readonly Dictionary<IntPtr, ObjectTranslator> m_Translators = new Dictionary<IntPtr, ObjectTranslator>();
        internal void Add(IntPtr L, ObjectTranslator t) => m_Translators[L] = t;
        public ObjectTranslator Find(IntPtr L) =>
            m_Translators.TryGetValue(L, out var t) ? t : m_Translators[KeraLua.Lua.FromIntPtr(L).MainThread.Handle];
    }

    public class ObjectTranslator
    {
        internal const string ErrorKey = "xlua_err", CacheKey = "xlua_cache", FunctionsKey = "xlua_fnref";
        static readonly List<LuaFunction> s_Alive = new List<LuaFunction>();   // delegates handed to native code
        readonly LuaEnv m_Env;
        /// <summary>
        /// Objects stay in this list and in m_Index for the life of the translator, because no __gc
        /// metamethod releases them. xLua frees a pushed object's slot once Lua collects its
        /// userdata.
        /// </summary>
        readonly List<object> m_Objects = new List<object>();
        readonly Dictionary<object, int> m_Index = new Dictionary<object, int>(ReferenceEqualityComparer.Instance);
        readonly Dictionary<(int, Type), Delegate> m_Delegates = new Dictionary<(int, Type), Delegate>();
        internal lua_CSFunction m_Creator;

        internal ObjectTranslator(LuaEnv env) { m_Env = env; }

        internal static LuaFunction Keep(LuaFunction f) { s_Alive.Add(f); return f; }

        // Pushes a C# function as a Lua function that raises its error once the C# call has returned.
        internal void PushFunction(KeraLua.Lua s, lua_CSFunction f)
        {
            LuaFunction trampoline = Keep(l =>
            {
                try { return f(l); }
                catch (Exception e) { return LuaDLL.Lua.luaL_error(l, "c# exception:" + e); }
            });
            s.GetField(LuaRegistry.Index, "xlua_wrap");
            s.PushCFunction(trampoline);
            s.Call(1, 1);
        }

        public void PushAny(IntPtr L, object o) => Push(L, o);

        public void Push(IntPtr L, object o)
        {
            var s = KeraLua.Lua.FromIntPtr(L);
            switch (o)
            {
                case null: s.PushNil(); return;
                case bool b: s.PushBoolean(b); return;
                case string str: s.PushString(str); return;
                // This stub pushes enums as plain integers, whereas xLua pushes them as userdata
                // of the enum type.
                case Enum _: s.PushInteger(Convert.ToInt64(o)); return;
                case float _: case double _: case decimal _: s.PushNumber(Convert.ToDouble(o)); return;
                case IConvertible _ when o.GetType().IsPrimitive: s.PushInteger(Convert.ToInt64(o)); return;
                case LuaTable t: t.Push(); return;
            }
            if (!m_Index.TryGetValue(o, out int index))
            {
                index = m_Objects.Count;
                m_Objects.Add(o);
                m_Index[o] = index;
            }
            s.GetField(LuaRegistry.Index, CacheKey);
            if (s.RawGetInteger(-1, index) == LuaType.UserData) { s.Remove(-2); return; }
            s.Pop(1);
            Marshal.WriteInt32(s.NewUserData(4), index);
            PushMeta(s, o.GetType());
            s.SetMetaTable(-2);
            s.PushCopy(-1);
            s.RawSetInteger(-3, index);
            s.Remove(-2);
        }

        // Pushes the metatable of a type: the one its wrap (or its nearest base type's wrap) registered, or one reaching its members by reflection.
        void PushMeta(KeraLua.Lua s, Type type)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                if (s.GetField(LuaRegistry.Index, "xlua_mt:" + t.FullName) == LuaType.Table) return;
                s.Pop(1);
                if (RunWrap(s, t)) { s.GetField(LuaRegistry.Index, "xlua_mt:" + t.FullName); return; }
            }
            if (s.NewMetaTable("xlua_rmt:" + type.FullName))
            {
                s.GetField(LuaRegistry.Index, "xlua_objmeta");
                s.PushCopy(-2);
                PushMembers(s, type, BindingFlags.Instance);
                s.Call(4, 0);
                s.PushBoolean(true);
                s.SetField(-2, "__xlua_obj");
                PushFunction(s, l => { LuaAPI.lua_pushstring(l, Convert.ToString(FastGetCSObj(l, 1))); return 1; });
                s.SetField(-2, "__tostring");
            }
        }

        bool RunWrap(KeraLua.Lua s, Type t)
        {
            string name = "XLua.CSObjectWrap." + t.FullName.Replace(".", "").Replace("+", "") + "Wrap";
            Type wrap = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name, false)).FirstOrDefault(x => x != null);
            if (wrap == null) return false;
            wrap.GetMethod("__Register").Invoke(null, new object[] { s.Handle });
            return true;
        }

        // Pushes the class table of a type: the one its wrap registered, or one reaching its static members and constructors by reflection.
        internal void PushClass(Type type)
        {
            var s = m_Env.L;
            if (s.GetField(LuaRegistry.Index, "xlua_cls:" + type.FullName) == LuaType.Table) return;
            s.Pop(1);
            if (!RunWrap(s, type))
            {
                s.NewTable();
                s.GetField(LuaRegistry.Index, "xlua_clsmeta");
                s.PushCopy(-2);
                PushMembers(s, type, BindingFlags.Static);
                var ctors = type.GetConstructors();
                PushFunction(s, l => Invoke(l, ctors, 1, type.Name + " constructor"));
                s.Call(5, 0);
                s.SetField((int)LuaRegistry.Index, "xlua_cls:" + type.FullName);
            }
            s.GetField(LuaRegistry.Index, "xlua_cls:" + type.FullName);
        }

        // Pushes the methods, getters and setters tables of a type's public static or instance members.
        void PushMembers(KeraLua.Lua s, Type type, BindingFlags scope)
        {
            var flags = scope | BindingFlags.Public;
            int self = scope == BindingFlags.Instance ? 1 : 0;
            s.NewTable();
            foreach (var group in type.GetMethods(flags).Where(m => !m.IsSpecialName && !m.ContainsGenericParameters).GroupBy(m => m.Name))
            {
                MethodBase[] overloads = group.ToArray();
                PushFunction(s, l => Invoke(l, overloads, self, type.Name + "." + group.Key));
                s.SetField(-2, group.Key);
            }
            s.NewTable();
            s.NewTable();
            var members = type.GetFields(flags).Cast<MemberInfo>().Concat(type.GetProperties(flags).Where(p => p.GetIndexParameters().Length == 0));
            foreach (var member in members)
            {
                var field = member as FieldInfo;
                var property = member as PropertyInfo;
                Type valueType = field?.FieldType ?? property.PropertyType;
                if (field != null || property.GetGetMethod() != null)
                {
                    PushFunction(s, l =>
                    {
                        object target = self == 1 ? FastGetCSObj(l, 1) : null;
                        Push(l, field != null ? field.GetValue(target) : property.GetValue(target));
                        return 1;
                    });
                    s.SetField(-3, member.Name);
                }
                if (field != null ? !field.IsInitOnly && !field.IsLiteral : property.GetSetMethod() != null)
                {
                    PushFunction(s, l =>
                    {
                        object target = self == 1 ? FastGetCSObj(l, 1) : null;
                        if (!TryGetArg(l, self + 1, valueType, out object value)) return LuaAPI.luaL_error(l, "invalid value for " + type.Name + "." + member.Name);
                        if (field != null) field.SetValue(target, value); else property.SetValue(target, value);
                        return 0;
                    });
                    s.SetField(-2, member.Name);
                }
            }
        }

        // Calls the first overload that takes the given number of arguments (optional ones may be left out) and whose parameter types they convert to.
        int Invoke(IntPtr L, MethodBase[] overloads, int self, string name)
        {
            int given = LuaAPI.lua_gettop(L) - self;
            foreach (var method in overloads.OrderBy(m => m.GetParameters().Length != given))
            {
                var ps = method.GetParameters();
                if (given > ps.Length || ps.Skip(given).Any(p => !p.IsOptional)) continue;
                var args = new object[ps.Length];
                bool ok = true;
                for (int i = 0; i < ps.Length && ok; i++)
                {
                    if (i < given) ok = TryGetArg(L, self + 1 + i, ps[i].ParameterType, out args[i]);
                    else args[i] = ps[i].DefaultValue;
                }
                if (!ok) continue;
                object result;
                try { result = method is ConstructorInfo ctor ? ctor.Invoke(args) : method.Invoke(method.IsStatic ? null : FastGetCSObj(L, 1), args); }
                catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
                if (method is MethodInfo info && info.ReturnType == typeof(void)) return 0;
                Push(L, result);
                return 1;
            }
            return LuaAPI.luaL_error(L, "invalid arguments to " + name + "!");
        }

        bool TryGetArg(IntPtr L, int index, Type type, out object value)
        {
            try { value = GetObject(L, index, type); }
            catch (Exception e) when (e is InvalidCastException || e is FormatException || e is OverflowException) { value = null; return false; }
            if (type.IsEnum && value != null && !type.IsInstanceOfType(value)) value = Enum.ToObject(type, value);
            return value == null ? !type.IsValueType : type.IsInstanceOfType(value);
        }

        public object FastGetCSObj(IntPtr L, int index)
        {
            var s = KeraLua.Lua.FromIntPtr(L);
            if (s.Type(index) != LuaType.UserData || s.GetMetaField(index, "__xlua_obj") == LuaType.Nil) return null;
            s.Pop(1);
            return m_Objects[Marshal.ReadInt32(s.ToUserData(index))];
        }

        public object GetObject(IntPtr L, int index, Type type)
        {
            var s = KeraLua.Lua.FromIntPtr(L);
            index = s.AbsIndex(index);
            switch (s.Type(index))
            {
                case LuaType.None:
                case LuaType.Nil: return type.IsValueType ? Activator.CreateInstance(type) : null;
                case LuaType.Boolean: return s.ToBoolean(index);
                case LuaType.String:
                    return type == typeof(string) || type == typeof(object) ? s.ToString(index, false) : Convert.ChangeType(s.ToString(index, false), type);
                case LuaType.Number:
                    object n = s.IsInteger(index) ? (object)s.ToInteger(index) : s.ToNumber(index);
                    return type == typeof(object) ? n : Convert.ChangeType(n, type.IsEnum ? Enum.GetUnderlyingType(type) : type);
                case LuaType.Table:
                    // A table converts here only to LuaTable or to a type LuaTable is assignable
                    // to. xLua can also fill C# classes, structs, lists and dictionaries from a
                    // table.
                    if (!type.IsAssignableFrom(typeof(LuaTable))) break;
                    s.PushCopy(index);
                    return new LuaTable(s.Ref(LuaRegistry.Index), m_Env);
                case LuaType.Function:
                    if (!typeof(Delegate).IsAssignableFrom(type)) break;
                    return MakeDelegate(type, FunctionRef(s, index));
                case LuaType.UserData:
                    object o = FastGetCSObj(L, index);
                    if (o != null && type.IsInstanceOfType(o)) return o;
                    break;
            }
            throw new InvalidCastException("cannot convert the Lua " + s.TypeName(index) + " at " + index + " to " + type.Name);
        }

        public T GetDelegate<T>(IntPtr L, int index) where T : class => (T)GetObject(L, index, typeof(T));

        public bool Assignable<T>(IntPtr L, int index)
        {
            try { GetObject(L, index, typeof(T)); return true; }
            catch (InvalidCastException) { return false; }
        }

        // The registry reference of a Lua function, one per function, so it converts to the same delegate each time.
        int FunctionRef(KeraLua.Lua s, int index)
        {
            s.GetField(LuaRegistry.Index, FunctionsKey);
            s.PushCopy(index);
            if (s.RawGet(-2) == LuaType.Number) { int known = (int)s.ToInteger(-1); s.Pop(2); return known; }
            s.Pop(1);
            s.PushCopy(index);
            // This reference is never released, so every Lua function that has been converted
            // stays alive. In xLua, a delegate bridge's reference is dropped once C# stops holding
            // the delegate.
            int reference = s.Ref(LuaRegistry.Index);
            s.PushCopy(index);
            s.PushInteger(reference);
            s.RawSet(-3);
            s.Pop(1);
            return reference;
        }

        // A delegate of the given type that calls the Lua function kept under the reference.
        Delegate MakeDelegate(Type delegateType, int reference)
        {
            if (m_Delegates.TryGetValue((reference, delegateType), out var known)) return known;
            var invoke = delegateType.GetMethod("Invoke");
            var ps = invoke.GetParameters().Select(p => Expression.Parameter(p.ParameterType, p.Name)).ToArray();
            Expression call = Expression.Call(Expression.Constant(this), typeof(ObjectTranslator).GetMethod(nameof(CallFunction), System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance),
                Expression.Constant(reference), Expression.Constant(invoke.ReturnType),
                Expression.NewArrayInit(typeof(object), ps.Select(p => Expression.Convert(p, typeof(object)))));
            if (invoke.ReturnType == typeof(void)) call = Expression.Block(typeof(void), call);
            else call = Expression.Convert(call, invoke.ReturnType);
            return m_Delegates[(reference, delegateType)] = Expression.Lambda(delegateType, call, ps).Compile();
        }

        object CallFunction(int reference, Type returnType, object[] args)
        {
            var s = m_Env.L;
            int top = s.GetTop();
            s.RawGetInteger(LuaRegistry.Index, reference);
            foreach (var a in args) Push(s.Handle, a);
            if (s.PCall(args.Length, 1, 0) != LuaStatus.OK) { string e = s.ToString(-1); s.SetTop(top); throw new LuaException(e); }
            try { return returnType == typeof(void) ? null : GetObject(s.Handle, -1, returnType); }
            finally { s.SetTop(top); }
        }
    }

    public static class Utils
    {
        public const int METHOD_IDX = -3, GETTER_IDX = -2, SETTER_IDX = -1;

        static KeraLua.Lua S(IntPtr L) => KeraLua.Lua.FromIntPtr(L);

        // Leaves the metatable, methods, getters and setters tables on the stack.
        public static void BeginObjectRegister(Type type, IntPtr L, ObjectTranslator translator, int meta_count, int method_count, int getter_count, int setter_count, int type_id = -1)
        {
            for (int i = 0; i < 4; i++) S(L).NewTable();
        }

        public static void RegisterFunc(IntPtr L, int idx, string name, lua_CSFunction func)
        {
            var s = S(L);
            idx = s.AbsIndex(idx);
            s.PushString(name);
            ObjectTranslatorPool.Instance.Find(L).PushFunction(s, func);
            s.RawSet(idx);
        }

        public static void EndObjectRegister(Type type, IntPtr L, ObjectTranslator translator, lua_CSFunction csIndexer, lua_CSFunction csNewIndexer, Type base_type, lua_CSFunction arrayIndexer, lua_CSFunction arrayNewIndexer)
        {
            var s = S(L);
            int meta = s.AbsIndex(-4);
            // base_type and all four indexer arguments are ignored, so an object's lookups search
            // only this type's own tables. xLua falls back to the base type's members and to its
            // indexers.
            s.GetField(LuaRegistry.Index, "xlua_objmeta");
            for (int i = 0; i < 4; i++) s.PushCopy(meta + i);
            s.Call(4, 0);
            s.PushBoolean(true);
            s.SetField(meta, "__xlua_obj");
            translator.PushFunction(s, l => { LuaAPI.lua_pushstring(l, Convert.ToString(translator.FastGetCSObj(l, 1))); return 1; });
            s.SetField(meta, "__tostring");
            s.PushCopy(meta);
            s.SetField((int)LuaRegistry.Index, "xlua_mt:" + type.FullName);
            s.SetTop(meta - 1);
        }

        // Leaves the class table and its static methods, getters and setters tables on the stack.
        public static void BeginClassRegister(Type type, IntPtr L, lua_CSFunction creator, int class_field_count, int static_getter_count, int static_setter_count)
        {
            for (int i = 0; i < 4; i++) S(L).NewTable();
            ObjectTranslatorPool.Instance.Find(L).m_Creator = creator;
        }

        public static void EndClassRegister(Type type, IntPtr L, ObjectTranslator translator)
        {
            var s = S(L);
            int cls = s.AbsIndex(-4);
            s.GetField(LuaRegistry.Index, "xlua_clsmeta");
            for (int i = 0; i < 4; i++) s.PushCopy(cls + i);
            translator.PushFunction(s, translator.m_Creator);
            s.Call(5, 0);
            s.PushCopy(cls);
            s.SetField((int)LuaRegistry.Index, "xlua_cls:" + type.FullName);
            s.SetTop(cls - 1);
        }
    }
}
