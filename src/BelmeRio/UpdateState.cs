namespace BelmeRio
{
    /// <summary>
    /// 热更状态
    /// </summary>
    public enum UpdateState
    {
    }
}
