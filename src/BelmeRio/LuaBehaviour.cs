/*
 * SetLuaClass must run before ResetLuaInstance, because ResetLuaInstance reads New from the stored
 * class. Calling SetLuaClass right after AddComponent still lets the instance receive Start, which
 * Unity calls before the component's first update.
 */
using LuaInterface;
using UnityEngine;

namespace BelmeRio
{
    /// <summary>
    /// 把Lua类挂到GameObject上：实例由cls:New(gameObject)创建，Start和OnDestroy转给实例的同名函数
    /// </summary>
    public class LuaBehaviour : MonoBehaviour
    {
        private LuaTable luaClass;
        private LuaTable luaInstance;

        public void SetLuaClass(LuaTable cls)
        {
            luaClass = cls;
            ResetLuaInstance();
        }

        public LuaTable GetLuaClass()
        {
            return luaClass;
        }

        public void ResetLuaInstance()
        {
            if (luaInstance != null)
                luaInstance.Dispose();
            // New gets the class as its first argument, as a Lua colon call would pass it, and its
            // first return value becomes the instance.
            using (LuaFunction create = (LuaFunction)luaClass["New"])
            {
                luaInstance = (LuaTable)create.Call(luaClass, gameObject)[0];
            }
        }

        void Start()
        {
            CallLua("Start");
        }

        void OnDestroy()
        {
            CallLua("OnDestroy");
        }

        private void CallLua(string name)
        {
            if (luaInstance == null)
                return;
            using (LuaFunction func = luaInstance[name] as LuaFunction)
            {
                if (func != null)
                    func.Call(luaInstance);
            }
        }
    }
}
