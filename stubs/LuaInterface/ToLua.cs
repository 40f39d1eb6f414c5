// Stand-in for tolua's LuaDLL and ToLua: what the generated wraps call, on the real lua_State.
using System;
using KeraLua;
using UnityEngine;

namespace LuaInterface
{
    public static class LuaDLL
    {
        public static int lua_gettop(IntPtr L) { return Lua.FromIntPtr(L).GetTop(); }

        public static double luaL_checknumber(IntPtr L, int pos) { return Lua.FromIntPtr(L).CheckNumber(pos); }

        public static bool luaL_checkboolean(IntPtr L, int pos)
        {
            Lua l = Lua.FromIntPtr(L);
            if (!l.IsBoolean(pos)) ToLua.TypeError(l, pos, "boolean");
            return l.ToBoolean(pos);
        }

        public static int toluaL_exception(IntPtr L, Exception e, object o = null, string msg = null)
        {
            return luaL_throw(L, e.Message);
        }

        // Raises a Lua error: lua_error jumps back into Lua and never returns.
        public static int luaL_throw(IntPtr L, string msg)
        {
            Lua l = Lua.FromIntPtr(L);
            l.PushString(msg);
            return l.Error();
        }
    }

    public static class ToLua
    {
        internal static void TypeError(Lua l, int pos, string expected, string got = null)
        {
            l.ArgumentError(pos, expected + " expected, got " + (got ?? l.TypeName(pos)));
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
            if (!type.IsInstanceOfType(o)) TypeError(l, pos, type.FullName, o == null ? null : o.GetType().FullName);
            return o;
        }

        public static string CheckString(IntPtr L, int pos)
        {
            Lua l = Lua.FromIntPtr(L);
            if (l.Type(pos) != LuaType.String && !l.IsNil(pos)) TypeError(l, pos, "string");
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
            float[] v = new float[4];
            for (int i = 0; i < 4; i++)
            {
                l.GetField(pos, "rgba".Substring(i, 1));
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
