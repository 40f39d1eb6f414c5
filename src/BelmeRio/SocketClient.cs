/*
 * SendConnect starts a background thread that connects and reads frames, while Send and dispatch
 * run on the caller's thread. Both sides only meet through the concurrent queue.
 * DispatcherMSGEvent also sends heartbeats. Close sets the closed flag, which silences the
 * reader's final events and stops dispatch.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using LuaInterface;
using UnityEngine;

namespace BelmeRio
{
    /// <summary>
    /// TCP 连接。帧：4 字节大端长度（其后的字节数），2 字节大端协议号，消息体。
    /// 读线程把连接、消息、异常、断开放进队列，由主线程在 DispatcherMSGEvent 中分发。
    /// </summary>
    public class SocketClient : IConnect
    {
        enum NetEvent { Connect, Message, Exception, Disconnect }

        const float HeartInterval = 5f;

        public TcpClient client;
        string ip;
        int port;
        /// <summary>
        /// Volatile because Close sets it on the main thread while the reader thread reads it.
        /// </summary>
        volatile bool closed;
        float heartTime;
        readonly ConcurrentQueue<(NetEvent kind, short code, byte[] body, Exception error)> events = new ConcurrentQueue<(NetEvent, short, byte[], Exception)>();

        public string Name { get; set; }
        public int SessionId { get; set; }
        public bool IsSendHeart { get; set; }

        public SocketClient(AddressFamily family)
        {
            client = new TcpClient(family);
        }

        public void SetAddress(string ip, int port)
        {
            this.ip = ip;
            this.port = port;
        }

        /// <summary>
        /// 在读线程中连接，然后读消息
        /// </summary>
        public void SendConnect()
        {
            new Thread(Receive) { IsBackground = true, Name = "SocketClient " + Name }.Start();
        }

        public void SendMessage(short code, byte[] body, bool isWaitBack)
        {
            Send(code, body);
        }

        void Send(short code, byte[] body)
        {
            // The length counts the 2-byte code plus the body. A 3-byte body with code 0x0102
            // gives length 5 and the 9-byte frame 00 00 00 05 01 02, followed by the body.
            int length = body.Length + 2;
            byte[] frame = new byte[length + 4];
            frame[0] = (byte)(length >> 24);
            frame[1] = (byte)(length >> 16);
            frame[2] = (byte)(length >> 8);
            frame[3] = (byte)length;
            frame[4] = (byte)(code >> 8);
            frame[5] = (byte)code;
            Buffer.BlockCopy(body, 0, frame, 6, body.Length);
            try
            {
                client.GetStream().Write(frame, 0, frame.Length);
            }
            catch (Exception e)
            {
                // A failed write is not thrown to the caller; it is queued and shows up as an
                // exception event at the next dispatch.
                events.Enqueue((NetEvent.Exception, code, null, e));
            }
        }

        void Receive()
        {
            try
            {
                client.Connect(ip, port);
                events.Enqueue((NetEvent.Connect, 0, null, null));
                // BinaryReader 读满所需字节，分几次到达的帧在这里拼好
                BinaryReader reader = new BinaryReader(client.GetStream());
                while (true)
                {
                    // These turn the big-endian prefix into a host value. For the heartbeat frame
                    // 00 00 00 02 00 00, length is 2, the code is 0 and the body read is empty.
                    int length = IPAddress.NetworkToHostOrder(reader.ReadInt32());
                    short code = IPAddress.NetworkToHostOrder(reader.ReadInt16());
                    byte[] body = reader.ReadBytes(length - 2);
                    // ReadBytes returns fewer bytes instead of throwing when the stream ends
                    // mid-frame, so a short read is turned into a disconnect here.
                    if (body.Length < length - 2)
                        throw new EndOfStreamException();
                    events.Enqueue((NetEvent.Message, code, body, null));
                }
            }
            catch (EndOfStreamException)
            {
                // After Close, the pending read fails because the socket was closed, and the flag
                // keeps that expected failure from being reported.
                if (!closed)
                    events.Enqueue((NetEvent.Disconnect, 0, null, null));
            }
            catch (Exception e)
            {
                if (!closed)
                    events.Enqueue((NetEvent.Exception, 0, null, e));
            }
            finally
            {
                // 读结束即关闭，Connected 不再为真，同名连接会被替换
                client.Close();
            }
        }

        public void DispatcherMSGEvent()
        {
            // Time accumulates only while heartbeats are on and the socket is connected.
            // Subtracting the interval keeps the remainder, so at 30 frames a second a 6-byte
            // code-0 frame goes out about every 150 frames.
            if (IsSendHeart && client.Connected && (heartTime += Time.deltaTime) >= HeartInterval)
            {
                heartTime -= HeartInterval;
                Send(0, new byte[0]);
            }

            (NetEvent kind, short code, byte[] body, Exception error) e;
            // Because closed is checked on each pass, a handler that calls Close stops dispatch,
            // and the remaining events stay queued.
            while (!closed && events.TryDequeue(out e))
            {
                NetworkManager manager = AppFacade.Instance.GetManager<NetworkManager>("NetworkManager");
                switch (e.kind)
                {
                    case NetEvent.Connect:
                        manager.OnConnect(Name);
                        break;
                    case NetEvent.Message:
                        Util.CallMethod("Network", "OnSocket", Name, e.code, new LuaByteBuffer(e.body));
                        break;
                    case NetEvent.Exception:
                        Debug.LogWarning(Name + ": " + e.error.Message);
                        manager.OnException(Name);
                        break;
                    case NetEvent.Disconnect:
                        manager.OnDisconnect(Name);
                        break;
                }
            }
        }

        /// <summary>
        /// 关闭连接，读线程随之结束
        /// </summary>
        public void Close()
        {
            closed = true;
            IsSendHeart = false;
            client.Close();
        }
    }
}
