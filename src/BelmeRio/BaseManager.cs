using UnityEngine;

namespace BelmeRio
{
    /// <summary>
    /// 管理器基类，挂在Facade的GameObject上
    /// </summary>
    public class BaseManager : MonoBehaviour
    {
    }
}
