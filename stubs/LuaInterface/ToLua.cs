// Stand-in for tolua's LuaDLL and ToLua: what the generated wraps call, on the real lua_State.
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using KeraLua;
using UnityEngine;

namespace LuaInterface
{
    public static class LuaDLL
    {
        public static int lua_gettop(IntPtr L) { return Lua.FromIntPtr(L).GetTop(); }

        public static double luaL_checknumber(IntPtr L, int pos)
        {
            Lua l = Lua.FromIntPtr(L);
            if (!l.IsNumber(pos)) throw ToLua.TypeError(l, pos, "number");
            return l.ToNumber(pos);
        }

        public static bool luaL_checkboolean(IntPtr L, int pos)
        {
            Lua l = Lua.FromIntPtr(L);
            if (!l.IsBoolean(pos)) throw ToLua.TypeError(l, pos, "boolean");
            return l.ToBoolean(pos);
        }

        /// <summary>
        /// In this stub o and msg are ignored and the Lua error always carries e.Message; tolua
        /// also uses them to build the message.
        /// </summary>
        public static int toluaL_exception(IntPtr L, Exception e, object o = null, string msg = null)
        {
            return luaL_throw(L, e.Message);
        }

        // Returns (cs.err, msg): the function's Lua wrapper raises msg as a Lua error.
        public static int luaL_throw(IntPtr L, string msg)
        {
            Lua l = Lua.FromIntPtr(L);
            l.GetField(LuaRegistry.Index, "cs.err");
            l.PushString(msg);
            return 2;
        }
    }

    public static class ToLua
    {
        // KeraLua 1.4.11's LuaDebug.NameWhat returns what instead: read the field itself.
        static readonly FieldInfo nameWhat = typeof(LuaDebug).GetField("nameWhat", BindingFlags.NonPublic | BindingFlags.Instance);

        // Lua's luaL_argerror message; level 1 is the wrapper, called as the C function would be.
        internal static LuaException TypeError(Lua l, int pos, string expected, string got = null)
        {
            LuaDebug ar = new LuaDebug();
            string name = "?";
            got = got ?? l.TypeName(pos);
            if (l.GetStack(1, ref ar) != 0 && l.GetInfo("n", ref ar) && ar.Name != null)
            {
                name = ar.Name;
                if (Marshal.PtrToStringAnsi((IntPtr)nameWhat.GetValue(ar)) == "method") pos--;
            }
            return new LuaException(string.Format("bad argument #{0} to '{1}' ({2} expected, got {3})", pos, name, expected, got));
        }

        public static void CheckArgsCount(IntPtr L, int count)
        {
            int n = LuaDLL.lua_gettop(L);
            if (n != count) throw new LuaException(string.Format("no overload for method takes '{0}' arguments", n));
        }

        public static object CheckObject<T>(IntPtr L, int pos) { return CheckObject(L, pos, typeof(T)); }

        public static object CheckObject(IntPtr L, int pos, Type type)
        {
            Lua l = Lua.FromIntPtr(L);
            if (l.IsNil(pos)) return null;
            object o = l.Type(pos) == LuaType.UserData ? LuaState.Get(L).ToObj(l, pos) : null;
            if (!type.IsInstanceOfType(o)) throw TypeError(l, pos, type.FullName, o == null ? null : o.GetType().FullName);
            return o;
        }

        public static string CheckString(IntPtr L, int pos)
        {
            Lua l = Lua.FromIntPtr(L);
            if (l.Type(pos) != LuaType.String && !l.IsNil(pos)) throw TypeError(l, pos, "string");
            return l.ToString(pos, false);
        }

        public static void Push(IntPtr L, object o) { LuaState.Get(L).Push(Lua.FromIntPtr(L), o); }
        public static void PushObject(IntPtr L, object o) { Push(L, o); }
        public static void PushSealed<T>(IntPtr L, T o) { Push(L, o); }

        // A Color userdata, or a table with r, g, b, a as tolua's Lua-side Color is.
        public static Color ToColor(IntPtr L, int pos)
        {
            Lua l = Lua.FromIntPtr(L);
            if (l.Type(pos) == LuaType.UserData) return (Color)LuaState.Get(L).ToObj(l, pos);
            if (!l.IsTable(pos)) throw TypeError(l, pos, "Color");
            float[] v = new float[4];
            for (int i = 0; i < 4; i++)
            {
                l.PushString("rgba".Substring(i, 1));
                l.RawGet(pos);
                v[i] = (float)l.ToNumber(-1);
                l.Pop(1);
            }
            return new Color(v[0], v[1], v[2], v[3]);
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int op_ToString(IntPtr L)
        {
            object o = LuaState.Get(L).ToObj(Lua.FromIntPtr(L), 1);
            Push(L, o == null ? null : o.ToString());
            return 1;
        }
    }
}
