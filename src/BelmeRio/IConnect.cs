/*
 * Declares the connection kinds, a holder for one parameterless callback, and the interface a
 * network connection implements: name, session and heartbeat settings, address setup, connect,
 * send by protocol code and body, event dispatch and close.
 */
namespace BelmeRio
{
    public enum ConnectType
    {
        SOCKET,
        UDT,
        UDTLH,
        RAKNET
    }

    /// <summary>
    /// 连接成功后的回调
    /// </summary>
    public class ConnectDelegat
    {
        public delegate void DelegateAction();
        public DelegateAction delegateAction;
    }

    /// <summary>
    /// 网络连接
    /// </summary>
    public interface IConnect
    {
        string Name { get; set; }
        int SessionId { get; set; }
        bool IsSendHeart { get; set; }

        void SetAddress(string ip, int port);
        void SendConnect();
        void SendMessage(short code, byte[] body, bool isWaitBack);
        /// <summary>
        /// 主线程调用，分发读线程收到的事件
        /// </summary>
        void DispatcherMSGEvent();
        void Close();
    }
}
