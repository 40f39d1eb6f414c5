// Stand-in for tolua's LuaState, LuaFunction, LuaTable and LuaByteBuffer: real Lua 5.4 through KeraLua.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using KeraLua;

namespace LuaInterface
{
    public delegate int LuaCSFunction(IntPtr L);

    public class LuaException : Exception { public LuaException(string msg) : base(msg) { } }

    [AttributeUsage(AttributeTargets.Method)]
    public class MonoPInvokeCallbackAttribute : Attribute { public MonoPInvokeCallbackAttribute(Type t) { } }

    public class LuaByteBuffer
    {
        public byte[] buffer;
        public LuaByteBuffer(byte[] buf) { buffer = buf; }
    }

    public class LuaState : IDisposable
    {
        // Helpers kept in the registry. A C# function reaches Lua wrapped: it reports an error by
        // returning (cs.err, message) and the wrapper raises it, so lua_error never unwinds managed
        // frames (Mono loses track of its frames when it does). Class tables index through .get
        // and .base; cs.ubox maps a handle to its one userdata.
        const string Boot = @"
local gc, tostr, log = ...
local R, ERR = debug.getregistry(), {}
local function check(...)
  if rawequal((...), ERR) then error(select(2, ...), 0) end
  return ...
end
local function wrap(f) return function(...) return check(f(...)) end end
local function index(o, k)
  local c = type(o) == 'table' and o or getmetatable(o)
  while c do
    local v = rawget(c, k)
    if v ~= nil then return v end
    v = rawget(c, '.get')[k]
    if v then return v(o) end
    c = rawget(c, '.base')
  end
end
local function newindex(o, k, v)
  local c = type(o) == 'table' and o or getmetatable(o)
  local t = c
  while t do
    if rawget(t, '.get')[k] then break end
    t = rawget(t, '.base')
  end
  if t or o ~= c then error('field or property ' .. tostring(k) .. ' does not exist', 2) end
  rawset(o, k, v)
end
R['cs.newclass'] = function(m, name, base)
  local c = {['.get'] = {}, ['.base'] = base, __index = index, __newindex = newindex}
  m[name] = c
  setmetatable(c, c)
  rawset(c, '__gc', gc) -- after setmetatable, so that only the instances are finalized
  return c
end
R['cs.find'] = function(name)
  local v = _G
  for k in string.gmatch(name, '[^.]+') do
    if type(v) ~= 'table' then return nil end
    v = v[k]
  end
  return type(v) == 'function' and v or nil
end
log = wrap(log)
R['cs.print'] = function(...)
  local t = table.pack(...)
  for i = 1, t.n do t[i] = tostring(t[i]) end
  log(table.concat(t, '\t', 1, t.n))
end
R['cs.err'], R['cs.wrap'], R['cs.traceback'] = ERR, wrap, debug.traceback
R['cs.ubox'] = setmetatable({}, {__mode = 'v'})
R['cs.meta'] = {__gc = gc, __tostring = wrap(tostr)}";

        static readonly Dictionary<IntPtr, LuaState> states = new Dictionary<IntPtr, LuaState>();
        static readonly List<KeraLua.LuaFunction> alive = new List<KeraLua.LuaFunction>();
        internal Lua L;
        readonly IntPtr handle;
        readonly List<object> objs = new List<object>();
        readonly Stack<int> free = new Stack<int>();
        readonly Dictionary<object, int> handles = new Dictionary<object, int>(new RefEq());
        readonly Dictionary<Type, int> classes = new Dictionary<Type, int>();
        readonly List<string> paths = new List<string>();

        public LuaState()
        {
            L = new Lua { Encoding = Encoding.UTF8 };
            handle = L.Handle;
            states[handle] = this;
            L.LoadString(Boot, "LuaState");
            L.PushCFunction(Keep(Gc));
            L.PushCFunction(Keep(ToLua.op_ToString));
            L.PushCFunction(Keep(Log));
            L.Call(3, 0);
        }

        internal static LuaState Get(IntPtr L) { return states[Lua.FromIntPtr(L).MainThread.Handle]; }

        static KeraLua.LuaFunction Keep(LuaCSFunction f)
        {
            KeraLua.LuaFunction d = f.Invoke;
            alive.Add(d);
            return d;
        }

        void PushFunction(LuaCSFunction f)
        {
            L.GetField(LuaRegistry.Index, "cs.wrap");
            L.PushCFunction(Keep(f));
            L.Call(1, 1);
        }

        // Like tolua, print goes to Unity's console.
        public void Start()
        {
            L.GetField(LuaRegistry.Index, "cs.print");
            L.SetGlobal("print");
        }

        public void AddSearchPath(string dir)
        {
            paths.Add(dir);
            L.GetGlobal("package");
            L.GetField(-1, "path");
            L.PushString(dir + "/?.lua;" + L.ToString(-1, false));
            L.SetField(-3, "path");
            L.Pop(2);
        }

        public void DoFile(string fileName)
        {
            string path = paths.Select(d => Path.Combine(d, fileName)).FirstOrDefault(File.Exists);
            if (path == null) throw new LuaException("cannot open " + fileName + ": No such file or directory");
            int top = PushTraceback();
            if (L.LoadFile(path) != LuaStatus.OK) Fail(top);
            Invoke(top, 0);
        }

        public LuaFunction GetFunction(string name)
        {
            int top = PushTraceback();
            L.GetField(LuaRegistry.Index, "cs.find");
            L.PushString(name);
            return (LuaFunction)Invoke(top, 1)[0];
        }

        // Modules and the class being registered stay on the Lua stack until their End call.
        public void BeginModule(string name)
        {
            if (name == null) L.PushGlobalTable();
            else if (L.GetField(-1, name) != LuaType.Table)
            {
                L.Pop(1);
                L.NewTable();
                L.PushCopy(-1);
                L.SetField(-3, name);
            }
        }

        public void EndModule() { L.Pop(1); }

        public void BeginClass(Type t, Type baseType, string name = null)
        {
            int b;
            L.GetField(LuaRegistry.Index, "cs.newclass");
            L.PushCopy(-2);
            L.PushString(name ?? t.Name);
            if (baseType != null && classes.TryGetValue(baseType, out b)) L.RawGetInteger(LuaRegistry.Index, b);
            else L.PushNil();
            L.Call(3, 1);
            L.PushCopy(-1);
            classes[t] = L.Ref(LuaRegistry.Index);
        }

        public void RegFunction(string name, LuaCSFunction f)
        {
            L.PushString(name);
            PushFunction(f);
            L.RawSet(-3);
        }

        public void RegConstant(string name, double d)
        {
            L.PushString(name);
            L.PushNumber(d);
            L.RawSet(-3);
        }

        /// <summary>
        /// The set argument is ignored in this stub, so assigning to the field from Lua raises the
        /// 'does not exist' error from newindex in Boot, because the field's name is found in a
        /// '.get' table; tolua registers set as the field's setter.
        /// </summary>
        public void RegVar(string name, LuaCSFunction get, LuaCSFunction set)
        {
            L.GetField(-1, ".get");
            PushFunction(get);
            L.SetField(-2, name);
            L.Pop(1);
        }

        public void EndClass() { L.Pop(1); }

        public void Dispose()
        {
            L.Dispose();
            states.Remove(handle);
            L = null;
        }

        internal int PushTraceback()
        {
            int top = L.GetTop();
            L.GetField(LuaRegistry.Index, "cs.traceback");
            return top;
        }

        // Runs the function above the traceback at top + 1 and returns its results.
        internal object[] Invoke(int top, int nargs)
        {
            if (L.PCall(nargs, -1, top + 1) != LuaStatus.OK) Fail(top);
            object[] r = new object[L.GetTop() - top - 1];
            for (int i = 0; i < r.Length; i++) r[i] = ToObj(L, top + 2 + i);
            L.SetTop(top);
            return r;
        }

        void Fail(int top)
        {
            string e = L.ToString(-1, false);
            L.SetTop(top);
            throw new LuaException(e);
        }

        /// <summary>
        /// Char through UInt64 all become plain Lua integers here, long and ulong included; tolua
        /// pushes long and ulong as its own int64 and uint64 values.
        /// </summary>
        internal void Push(Lua l, object o)
        {
            TypeCode c = Convert.GetTypeCode(o);
            if (o == null || o.Equals(null)) l.PushNil();
            else if (o is LuaBaseRef) l.RawGetInteger(LuaRegistry.Index, ((LuaBaseRef)o).reference);
            else if (o is LuaByteBuffer) l.PushBuffer(((LuaByteBuffer)o).buffer);
            else if (c == TypeCode.Boolean) l.PushBoolean((bool)o);
            else if (c == TypeCode.String) l.PushString((string)o);
            else if (c >= TypeCode.Char && c <= TypeCode.UInt64) l.PushInteger(Convert.ToInt64(o));
            else if (c >= TypeCode.Single && c <= TypeCode.Decimal) l.PushNumber(Convert.ToDouble(o));
            else PushUserData(l, o);
        }

        // One userdata per object while Lua holds it; its metatable is the class table of the
        // nearest registered type.
        void PushUserData(Lua l, object o)
        {
            int h, meta;
            l.GetField(LuaRegistry.Index, "cs.ubox");
            bool known = handles.TryGetValue(o, out h);
            if (known && l.RawGetInteger(-1, h) == LuaType.UserData)
            {
                l.Remove(-2);
                return;
            }
            if (known) l.Pop(1);
            else
            {
                h = free.Count > 0 ? free.Pop() : objs.Count;
                if (h == objs.Count) objs.Add(null);
                objs[h] = o;
                handles[o] = h;
            }
            Marshal.WriteInt32(l.NewUserData(4), h);
            Type t = o.GetType();
            while (t != null && !classes.TryGetValue(t, out meta)) t = t.BaseType;
            if (t == null) l.GetField(LuaRegistry.Index, "cs.meta");
            else l.RawGetInteger(LuaRegistry.Index, classes[t]);
            l.SetMetaTable(-2);
            l.PushCopy(-1);
            l.RawSetInteger(-3, h);
            l.Remove(-2);
        }

        internal object ToObj(Lua l, int i)
        {
            switch (l.Type(i))
            {
                case LuaType.Boolean: return l.ToBoolean(i);
                case LuaType.Number: return l.ToNumber(i);
                case LuaType.String: return l.ToString(i, false);
                case LuaType.Table: l.PushCopy(i); return new LuaTable(this, l.Ref(LuaRegistry.Index));
                case LuaType.Function: l.PushCopy(i); return new LuaFunction(this, l.Ref(LuaRegistry.Index));
                case LuaType.UserData:
                    i = l.AbsIndex(i);
                    int h = Marshal.ReadInt32(l.ToUserData(i));
                    l.GetField(LuaRegistry.Index, "cs.ubox");
                    l.RawGetInteger(-1, h);
                    bool ours = l.RawEqual(-1, i);
                    l.Pop(2);
                    return ours ? objs[h] : null;
                default: return null;
            }
        }

        static int Gc(IntPtr p)
        {
            Lua l = Lua.FromIntPtr(p);
            LuaState s = Get(p);
            int h = Marshal.ReadInt32(l.ToUserData(1));
            l.GetField(LuaRegistry.Index, "cs.ubox");
            if (l.RawGetInteger(-1, h) == LuaType.Nil && s.objs[h] != null)
            {
                s.handles.Remove(s.objs[h]);
                s.objs[h] = null;
                s.free.Push(h);
            }
            return 0;
        }

        static int Log(IntPtr p)
        {
            try
            {
                UnityEngine.Debug.Log(Lua.FromIntPtr(p).ToString(1, false));
                return 0;
            }
            catch (Exception e)
            {
                return LuaDLL.toluaL_exception(p, e);
            }
        }

        class RefEq : IEqualityComparer<object>
        {
            public new bool Equals(object a, object b) { return ReferenceEquals(a, b); }
            public int GetHashCode(object o) { return RuntimeHelpers.GetHashCode(o); }
        }
    }

    public abstract class LuaBaseRef : IDisposable
    {
        internal readonly LuaState state;
        internal int reference;

        internal LuaBaseRef(LuaState s, int r) { state = s; reference = r; }

        public void Dispose()
        {
            if (reference != 0 && state.L != null) state.L.Unref(LuaRegistry.Index, reference);
            reference = 0;
        }

        internal Lua PushSelf()
        {
            state.L.RawGetInteger(LuaRegistry.Index, reference);
            return state.L;
        }

        internal object PopValue(Lua l)
        {
            object o = state.ToObj(l, -1);
            l.Pop(2);
            return o;
        }
    }

    public class LuaFunction : LuaBaseRef
    {
        internal LuaFunction(LuaState s, int r) : base(s, r) { }

        public object[] Call(params object[] args)
        {
            int top = state.PushTraceback();
            Lua l = PushSelf();
            foreach (object a in args) state.Push(l, a);
            return state.Invoke(top, args.Length);
        }

        public void Call<T1>(T1 a1) { Call(new object[] { a1 }); }
        public void Call<T1, T2, T3>(T1 a1, T2 a2, T3 a3) { Call(new object[] { a1, a2, a3 }); }
    }

    public class LuaTable : LuaBaseRef
    {
        internal LuaTable(LuaState s, int r) : base(s, r) { }

        public object this[string key]
        {
            get { Lua l = PushSelf(); l.GetField(-1, key); return PopValue(l); }
            set { Lua l = PushSelf(); state.Push(l, value); l.SetField(-2, key); l.Pop(1); }
        }

        public object this[int key] { get { Lua l = PushSelf(); l.GetInteger(-1, key); return PopValue(l); } }

        public int Length { get { Lua l = PushSelf(); int n = (int)l.RawLen(-1); l.Pop(1); return n; } }
    }
}
