/*
 * Keeps named network connections: it creates them, starts them at the end of a frame, pumps their
 * incoming messages every frame and runs a one-shot callback when one connects. CreateConnectSharp
 * resolves the host, builds a SocketClient for the SOCKET type and queues it in connect_list,
 * storing its callback in m_ConnectRequests under the connection name. LateUpdate then moves
 * queued connections into the static connect_dir and calls SendConnect, and Update calls
 * DispatcherMSGEvent on every entry there. Lookups by name (GetConnect, SendMessage, StartHeart,
 * CloseConnect) see a connection only after that LateUpdate step.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using UnityEngine;

namespace BelmeRio
{
    public class NetworkManager : BaseManager
    {
        /// <summary>
        /// Connect callbacks keyed by connection name, added in AddConnect and dropped either after
        /// the callback runs in OnConnect or in CloseConnect.
        /// </summary>
        Dictionary<string, ConnectDelegat> m_ConnectRequests = new Dictionary<string, ConnectDelegat>();
        /// <summary>
        /// Static, so it is shared by every NetworkManager instance; it holds only connections that
        /// LateUpdate has already started.
        /// </summary>
        static Dictionary<string, IConnect> connect_dir = new Dictionary<string, IConnect>();
        /// <summary>
        /// Connections created since the last LateUpdate, not yet visible to name lookups.
        /// </summary>
        List<IConnect> connect_list = new List<IConnect>();

        public IConnect CreateConnect(string iP, int port, ConnectType connectType, string name)
        {
            return CreateConnectSharp(iP, port, connectType, name, null);
        }

        /// <summary>
        /// An existing connection with this name is returned unchanged only if it is a SocketClient
        /// whose socket reports Connected; any other existing entry is closed and replaced.
        /// sessionId defaults to -1.
        /// </summary>
        public IConnect CreateConnectSharp(string iP, int port, ConnectType connectType, string name, ConnectDelegat.DelegateAction onConnectAction, int sessionId = -1)
        {
            if (ContainsConnect(name))
            {
                if (connect_dir[name] is SocketClient client && client.client != null && client.client.Connected)
                    return client;
                else
                    CloseConnect(name);
            }
            
            //解析Ip

            iP = iP.TrimEnd('\r');// 换行符会被校验为IP（Lua 读取PlayerPrefs会多一个换行符）
            IPAddress ipAddress;
            // A literal address is reformatted to its standard text form.
            if (IPAddress.TryParse(iP, out ipAddress))
            {
                iP = ipAddress.ToString();
                Debug.Log("IP类型:" + ipAddress.AddressFamily);
            }
            else//域名
            {
                Debug.Log("解析域名:" + iP);
                // A host name is resolved synchronously through DNS, blocking the caller, and the
                // first returned address is used.
                IPAddress[] ipAddresses = Dns.GetHostAddresses(iP);
                if (ipAddresses.Length > 0)
                {
                    ipAddress = ipAddresses[0];
                    iP = ipAddresses[0].ToString();
                    Debug.Log("域名解析后:" + iP);
                }
                else
                {
                    Debug.Log("域名解析失败");
                }
            }

            IConnect connect = null;

            switch (connectType)
            {
                case ConnectType.SOCKET:
                    {
                        
                        // The resolved address family is passed so the socket matches IPv4 or
                        // IPv6.
                        connect = new SocketClient(ipAddress.AddressFamily);
                        
                        break;
                    }
                case ConnectType.UDT:
                    {

                        break;
                    }
                case ConnectType.UDTLH:
                    {

                        break;
                    }
                case ConnectType.RAKNET:
                    {

                        break;
                    }
                default:
                    {
                        
                        break;
                    }
            }


            
            connect.SetAddress(iP, port);
            connect.SessionId = sessionId;
            connect.Name = name;
            AddConnect(connect, onConnectAction);
            Debug.LogWarning("ip = "+ iP + "  port = "+ port);
            return connect;
        }

        /// <summary>
        /// The connection is only queued here; it starts in LateUpdate. Dictionary.Add throws
        /// ArgumentException if this name still has a stored callback.
        /// </summary>
        public void AddConnect(IConnect connect, ConnectDelegat.DelegateAction onConnectAction)
        {
            ConnectDelegat delegat = new ConnectDelegat();
            delegat.delegateAction += onConnectAction;
            m_ConnectRequests.Add(connect.Name, delegat);

            connect_list.Add(connect);
        }

        /// <summary>
        /// 是否存在连接
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool ContainsConnect(string name)
        {
            return connect_dir.ContainsKey(name);
        }

        /// <summary>
        /// 获取Connect
        /// </summary>
        /// <param name="name"></param>
        public IConnect GetConnect(string name)
        {
            return connect_dir[name];
        }
        /// <summary>
        /// 关闭服务器
        /// </summary>
        /// <param name="name"></param>
        public void CloseConnect(string name)
        {
            if (ContainsConnect(name))
            {
                IConnect connect = GetConnect(name);
                // Removing the callback too lets AddConnect register the same name again.
                connect_dir.Remove(name);
                connect.Close();
                m_ConnectRequests.Remove(name);
            }
        }
        #region  C#调用Lua逻辑
        public void OnInit()
        {
            CallMethod("Start");
        }
        /// <summary>
        /// 卸载网络连接包
        /// </summary>
        public void Unload()
        {
            CallMethod("Unload");
        }
 
        /// <summary>
        /// 执行Lua方法
        /// </summary>
        /// <param name="func"></param>
        /// <param name="args"></param>
        public object[] CallMethod(string func, params object[] args)
        {

            // Runs the named function in the Lua module "Network" and returns its results.
            return Util.CallMethod("Network", func, args);
        }
        #endregion
        /// <summary>
        /// 发送消息
        /// </summary>
        /// <param name="strBuffer">消息体</param>
        public void SendMessage(string name, short code, byte[] strBuffer, bool isWaitBack)
        {
            // Names not yet moved into connect_dir, including ones still queued, are ignored
            // without sending.
            if (ContainsConnect(name))
            {
                GetConnect(name).SendMessage(code, strBuffer, isWaitBack);
            }
            else
            {

            }

        }

        void Update()
        {
            if (connect_dir.Count <= 0)
            {
                return;
            }

            // Runs on the Unity main thread once per frame, so message handlers run there.
            foreach (var connect in connect_dir)
            {
                connect.Value.DispatcherMSGEvent();
            }
        }

        void LateUpdate()
        {
            if (connect_list.Count <= 0)
                return;
            // Add throws if the name is already registered, which is why CreateConnectSharp closes
            // an existing name first. Registering before SendConnect makes the connection findable
            // by name once it starts.
            foreach (IConnect c in connect_list)
            {
                connect_dir.Add(c.Name, c);
                c.SendConnect();
            }
            connect_list.Clear();
        }
        void OnDestroy()
        {
            // Closes every started connection and empties the shared static dictionary.
            foreach(IConnect connect in connect_dir.Values)
            {
                connect.Close();
            }
            connect_dir.Clear();
            Debug.Log("~NetworkManager was destroy");
        }



        /// <summary>
        /// 连接成功
        /// </summary>
        public void OnConnect(string name)
        {
            Debug.LogWarning("public void OnConnect(string name) public void OnConnect(string name) public void OnConnect(string name)");
            // The indexer throws KeyNotFoundException when the name has no stored callback, for
            // example after a callback has already run.
            ConnectDelegat delegat = m_ConnectRequests[name];

            // The entry is removed only when a callback exists, so a connection made through
            // CreateConnect (null callback) keeps its empty entry.
            if (delegat.delegateAction != null)
            {
                delegat.delegateAction();
                m_ConnectRequests.Remove(name);
            }
        }
        public void OnException(string name)
        {
        }
        public void OnDisconnect(string name)
        {
        }
        public void StartHeart(string name)
        {
            // Throws KeyNotFoundException if the connection has not reached connect_dir yet.
            GetConnect(name).IsSendHeart = true;
        }
    }
}
