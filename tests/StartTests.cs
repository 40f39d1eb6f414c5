/*
 * Checks the game after start-up: every manager can be reached, the common UI bundle is loaded,
 * and the log shows Network.Start after Main. It also checks that a command sent through the
 * facade reaches Lua with its body. Calling StartUp again keeps the same Lua state and a single
 * LuaManager.
 */
using System.Linq;
using BelmeRio;
using Xunit;

[Collection("Game")]
public class StartTests
{
    [Fact]
    public void MainStartsTheManagersResourcesAndLua()
    {
        Assert.NotNull(LuaHelper.GetResManager());
        Assert.NotNull(LuaHelper.GetNetManager());
        Assert.NotNull(LuaHelper.GetUIManager());
        Assert.NotNull(LuaHelper.GetGameManager());
        Assert.NotNull(LuaHelper.GetSceneManager());
        Assert.NotNull(LuaHelper.GetConfigManager());
        Assert.NotNull(LuaHelper.GetSoundManager());
        Assert.NotNull(AppFacade.Instance.GetManager<ThreadManager>("ThreadManager"));
        Assert.NotNull(LuaHelper.GetResManager().GetAsset("ui_common", "cell", typeof(UnityEngine.GameObject), this));
        int main = Game.Log.IndexOf("Main");
        Assert.True(main >= 0);
        // The search begins at Main's index, so an earlier Network.Start line would not count.
        Assert.True(Game.Log.FindIndex(main, line => line.StartsWith("Network.Start")) > main);
    }

    [Fact]
    public void CommandsReachLuaWithTheirBodyAndStartUpRunsOnce()
    {
        AppFacade.Instance.SendMessageCommand("StartLogin", "user-7");
        // The command name and its body are logged separated by a tab.
        Assert.Contains("StartLogin\tuser-7", Game.Log);

        var lua = Game.Lua;
        AppFacade.Instance.StartUp();
        Assert.Same(lua, Game.Lua);
        Assert.Single(UnityEngine.GameObject.Find("GameManager").GetComponentsInChildren<LuaManager>());
    }
}
