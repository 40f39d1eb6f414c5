/*
 * Runs NetworkManager connections against local servers, pumping frames with Game.Frames while
 * real sockets work on other threads. Wait polls a condition for up to 300 frames and then asserts
 * it. The tests cover connect callbacks, message echo, heartbeat timing, closing and reconnecting
 * under one name, frames split across TCP writes, refused connections and cleanup when a manager
 * is destroyed.
 */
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
        // The connect callback must run exactly once and on the main thread, and the name is not
        // registered right after the call.
        var c = nm.CreateConnectSharp("localhost", s.Port, ConnectType.SOCKET, "tnetA", () => { calls++; on = Thread.CurrentThread.ManagedThreadId; });
        Assert.False(nm.ContainsConnect("tnetA"));
        Wait(() => calls > 0);
        Game.Frames(3);
        Assert.Equal(1, calls);
        Assert.Equal(main, on);
        // A create for a name that is already connected returns the same client.
        Assert.Same(c, nm.CreateConnect("127.0.0.1", s.Port, ConnectType.SOCKET, "tnetA"));
        nm.SendMessage("tnetA", 7, Encoding.UTF8.GetBytes("hi"), false);
        Wait(() => Game.Log.Contains("Network.OnSocket\ttnetA\t7\thi"));
        nm.StartHeart("tnetA");
        // After 148 frames the server has counted nothing under 0; three more frames (about 5 s at
        // 1/30 s a frame) bring exactly one.
        Game.Frames(148);
        Thread.Sleep(50);
        Assert.Equal(0, s.Count(0));
        Game.Frames(3);
        for (int i = 0; i < 99 && s.Count(0) < 1; i++) Thread.Sleep(9);
        Assert.Equal(1, s.Count(0));
        nm.CloseConnect("tnetA");
        Assert.False(nm.ContainsConnect("tnetA"));
        var d = (SocketClient)nm.CreateConnect("127.0.0.1", s.Port, ConnectType.SOCKET, "tnetA");
        Assert.NotSame(c, d);
        Wait(() => d.client.Connected);
        // the server drops it: the name gets a new connection to the next server on that port
        int port = s.Port;
        s.Stop();
        Wait(() => !d.client.Connected);
        // Once the server stops, a create under the same name must give a new connection to the
        // restarted server.
        s = new GameServer.Server(port);
        s.Start();
        Assert.NotSame(d, nm.CreateConnectSharp("127.0.0.1", port, ConnectType.SOCKET, "tnetA", () => calls++));
        Wait(() => calls > 1);
        nm.SendMessage("tnetA", 8, Encoding.UTF8.GetBytes("again"), false);
        Wait(() => Game.Log.Contains("Network.OnSocket\ttnetA\t8\tagain"));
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
                var abc = Encoding.ASCII.GetBytes("abc");
                // The frame arrives in three writes spaced in time, so the client must join them
                // before it reports message 9 with abc.
                n.Write(new byte[] { 0, 0, 0, 5, 0, 9 }, 0, 6);
                n.Write(abc, 0, 1);
                Thread.Sleep(100);
                n.Write(abc, 1, 2);
                Thread.Sleep(300);
            }
        });
        nm.CreateConnect("127.0.0.1", port, ConnectType.SOCKET, "tnetS");
        Wait(() => Game.Log.Contains("Network.OnSocket\ttnetS\t9\tabc"));
        nm.CloseConnect("tnetS");
        l.Stop();
        // The listener is stopped, so this connect is refused: a line starting with the name is
        // logged and the callback never runs.
        nm.CreateConnectSharp("127.0.0.1", port, ConnectType.SOCKET, "tnetR", () => calls++);
        Wait(() => Game.Log.Exists(x => x.StartsWith("tnetR: ")));
        Game.Frames(3);
        Assert.Equal(0, calls);
        nm.CloseConnect("tnetR");
        // a manager destroyed, as on a scene reload, leaves no connection behind for the next one
        var other = new UnityEngine.GameObject("tnetNM").AddComponent<NetworkManager>();
        other.CreateConnect("127.0.0.1", port, ConnectType.SOCKET, "tnetD");
        Game.Frames(1);
        // Destroying this second manager must drop its connection, and the shared manager never
        // holds tnetD.
        UnityEngine.Object.Destroy(other.gameObject);
        Game.Frames(1);
        Assert.False(nm.ContainsConnect("tnetD"));
    }
}
