/*
 * On Unity's Start, hands control to the shared AppFacade's StartUp.
 */
using UnityEngine;

namespace BelmeRio
{
    /// <summary>
    /// 启动入口，挂在第一个场景的Main对象上
    /// </summary>
    public class Main : MonoBehaviour
    {
        void Start()
        {
            AppFacade.Instance.StartUp();
        }
    }
}
