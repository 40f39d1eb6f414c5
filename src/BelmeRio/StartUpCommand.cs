/*
 * Adds each manager to the facade under its type name. Later lookups depend on these keys, such as
 * "LuaManager" in Util and "NetworkManager" in SocketClient. It then starts resource
 * initialization, and the callback starts Lua before the network manager, since received messages
 * are passed into Lua.
 */
namespace BelmeRio
{
    /// <summary>
    /// 启动：添加各个管理器，资源初始化完成后启动Lua和网络
    /// </summary>
    public class StartUpCommand : ControllerCommand
    {
        public override void Execute(object body)
        {
            AppFacade facade = AppFacade.Instance;
            LuaManager luaMgr = facade.AddManager<LuaManager>("LuaManager");
            ResourceManager resMgr = facade.AddManager<ResourceManager>("ResourceManager");
            NetworkManager netMgr = facade.AddManager<NetworkManager>("NetworkManager");
            facade.AddManager<UIManager>("UIManager");
            facade.AddManager<GameManager>("GameManager");
            facade.AddManager<GameSceneManager>("GameSceneManager");
            facade.AddManager<ConfigManager>("ConfigManager");
            facade.AddManager<SoundManager>("SoundManager");
            facade.AddManager<ThreadManager>("ThreadManager");

            resMgr.Initialize("StreamingAssets", () =>
            {
                luaMgr.InitStart();
                netMgr.OnInit();
            });
        }
    }
}
