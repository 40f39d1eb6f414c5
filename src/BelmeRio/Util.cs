/*
 * CallMethod joins module and function with a dot, so ("Network", "OnSocket") calls
 * "Network.OnSocket" on the registered LuaManager and gives null when Lua has no such function.
 * DataPath trims every trailing slash, so "tmp/x//" becomes "tmp/x".
 */
using UnityEngine;

namespace BelmeRio
{
    public class Util
    {
        /// <summary>
        /// 调用Lua模块中的函数
        /// </summary>
        public static object[] CallMethod(string module, string func, params object[] args)
        {
            return AppFacade.Instance.GetManager<LuaManager>("LuaManager").CallFunction(module + "." + func, args);
        }

        /// <summary>
        /// 可读写的数据目录，末尾不带"/"
        /// </summary>
        public static string DataPath
        {
            get { return Application.persistentDataPath.TrimEnd('/'); }
        }

        public static string DataPathForResManager
        {
            get { return Application.dataPath; }
        }
    }
}
