/*
 * Owns one Lua state for the component's lifetime. InitStart builds it, registers the exported C#
 * types, runs Main.lua from the Lua folder under Application.dataPath, and then calls the global
 * Main. CallFunction works only after InitStart has run.
 */
using LuaInterface;
using UnityEngine;

namespace BelmeRio
{
    /// <summary>
    /// Lua管理器：创建虚拟机，绑定导出的C#类，执行Main.lua
    /// </summary>
    public class LuaManager : BaseManager
    {
        private LuaState lua;

        public void InitStart()
        {
            lua = new LuaState();
            lua.Start();
            // 与tolua的LuaBinder一样：Common在全局，GameObjectPool在BelmeRio模块里
            lua.BeginModule(null);
            CommonWrap.Register(lua);
            lua.BeginModule("BelmeRio");
            BelmeRio_GameObjectPoolWrap.Register(lua);
            lua.EndModule();
            lua.EndModule();
            lua.AddSearchPath(Application.dataPath + "/Lua");
            lua.DoFile("Main.lua");
            CallFunction("Main");
        }

        /// <summary>
        /// 调用Lua函数，funcName可带模块名，如"Network.OnSocket"；没有这个函数时返回null
        /// </summary>
        public object[] CallFunction(string funcName, params object[] args)
        {
            using (LuaFunction func = lua.GetFunction(funcName))
            {
                return func == null ? null : func.Call(args);
            }
        }

        void OnDestroy()
        {
            // The null check covers a component destroyed before InitStart ran.
            if (lua != null)
                lua.Dispose();
        }
    }
}
