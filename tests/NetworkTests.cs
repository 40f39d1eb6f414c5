using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using BelmeRio;
using Xunit;

[Collection("Game")]
public class NetworkTests
{
    static void Wait(Func<bool> f)
    {
        for (int i = 0; i < 300 && !f(); i++) { Game.Frames(1); Thread.Sleep(5); }
        Assert.True(f());
    }

    [Fact]
    public void ConnectSendReplyHeartAndClose()
    {
        var s = new GameServer.Server(0);
        s.Start();
        var nm = LuaHelper.GetNetManager();
        int main = Thread.CurrentThread.ManagedThreadId, calls = 0, on = 0;
        var c = nm.CreateConnectSharp("localhost", s.Port, ConnectType.SOCKET, "tnetA", () => { calls++; on = Thread.CurrentThread.ManagedThreadId; });
        Assert.False(nm.ContainsConnect("tnetA"));
        Wait(() => calls > 0);
        Game.Frames(3);
        Assert.Equal(1, calls);
        Assert.Equal(main, on);
        Assert.Same(c, nm.CreateConnect("127.0.0.1", s.Port, ConnectType.SOCKET, "tnetA"));
        nm.SendMessage("tnetA", 7, Encoding.UTF8.GetBytes("hi"), false);
        Wait(() => Game.Log.Contains("Network.OnSocket\ttnetA\t7\thi"));
        nm.StartHeart("tnetA");
        Game.Frames(148);
        Thread.Sleep(50);
        Assert.Equal(0, s.Count(0));
        Game.Frames(3);
        for (int i = 0; i < 99 && s.Count(0) < 1; i++) Thread.Sleep(9);
        Assert.Equal(1, s.Count(0));
        nm.CloseConnect("tnetA");
        Assert.False(nm.ContainsConnect("tnetA"));
        Assert.NotSame(c, nm.CreateConnect("127.0.0.1", s.Port, ConnectType.SOCKET, "tnetA"));
        Game.Frames(1);
        nm.CloseConnect("tnetA");
        s.Stop();
    }

    [Fact]
    public void SplitFrameIsJoinedAndRefusedPortIsLoggedWithoutCallback()
    {
        var nm = LuaHelper.GetNetManager();
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port, calls = 0;
        Task.Run(() =>
        {
            using (var t = l.AcceptTcpClient())
            {
                var n = t.GetStream();
                n.Write(new byte[] { 0, 0, 0, 5, 0, 9, 97 }, 0, 7);
                Thread.Sleep(100);
                n.Write(new byte[] { 98, 99 }, 0, 2);
                Thread.Sleep(300);
            }
        });
        nm.CreateConnect("127.0.0.1", port, ConnectType.SOCKET, "tnetS");
        Wait(() => Game.Log.Contains("Network.OnSocket\ttnetS\t9\tabc"));
        nm.CloseConnect("tnetS");
        l.Stop();
        nm.CreateConnectSharp("127.0.0.1", port, ConnectType.SOCKET, "tnetR", () => calls++);
        Wait(() => Game.Log.Exists(x => x.StartsWith("tnetR: ")));
        Game.Frames(3);
        Assert.Equal(0, calls);
        nm.CloseConnect("tnetR");
    }
}
