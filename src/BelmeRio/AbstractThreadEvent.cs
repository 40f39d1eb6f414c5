namespace BelmeRio
{
    /// <summary>
    /// ThreadManager 线程中执行的事件
    /// </summary>
    public abstract class AbstractThreadEvent
    {
        public abstract void UpdateEvent();
    }
}
