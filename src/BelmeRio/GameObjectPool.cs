/*
 * Pools clones of one prefab under a parent. Get activates a free clone and hands it out, creating
 * a batch when none is free. Remove deactivates a clone and queues it for reuse. The pool never
 * destroys or reparents its clones.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BelmeRio
{
    /// <summary>
    /// 对象池基类
    /// </summary>
    public abstract class AbstractPoolBase
    {
        public abstract GameObject Get();
        public abstract void Remove(GameObject obj);
    }

    /// <summary>
    /// 预制体克隆的对象池，克隆挂在parent下，不用时隐藏
    /// </summary>
    public class GameObjectPool : AbstractPoolBase
    {
        private GameObject prefab;
        private Transform parent;
        private int maxNum;     // 0表示不限数量
        private int resizeUnit;
        private List<GameObject> clones = new List<GameObject>();
        private Queue<GameObject> free = new Queue<GameObject>();

        public GameObjectPool(GameObject prefab, Transform parent, int maxNum, int resizeUnit)
        {
            this.prefab = prefab;
            this.parent = parent;
            this.maxNum = maxNum;
            this.resizeUnit = resizeUnit;
        }

        /// <summary>
        /// 取一个空闲的克隆，没有时扩容resizeUnit个；已满返回null
        /// </summary>
        public override GameObject Get()
        {
            if (free.Count == 0)
            {
                // The batch stops at resizeUnit clones or at maxNum clones in total. With maxNum 5
                // and resizeUnit 3, the first empty Get makes 3, the next makes 2, and later ones
                // make none.
                for (int i = 0; i < resizeUnit && (maxNum == 0 || clones.Count < maxNum); i++)
                {
                    GameObject clone = Object.Instantiate(prefab, parent);
                    clone.SetActive(false);
                    clones.Add(clone);
                    free.Enqueue(clone);
                }
            }
            // Reached when the pool is full, or when resizeUnit is 0 or less.
            if (free.Count == 0)
                return null;
            GameObject obj = free.Dequeue();
            obj.SetActive(true);
            return obj;
        }

        /// <summary>
        /// 隐藏克隆并放回池中
        /// </summary>
        public override void Remove(GameObject obj)
        {
            // Objects the pool did not make are ignored, and so are clones already returned, so a
            // double return cannot queue a clone twice.
            if (clones.Contains(obj) && !free.Contains(obj))
            {
                obj.SetActive(false);
                free.Enqueue(obj);
            }
        }
    }
}
