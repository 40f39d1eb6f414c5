/*
 * Holds one command dispatcher and a string-keyed table of components added to a single
 * GameObject, which is found or created by name when the facade is built. Commands are registered
 * and sent by name through the dispatcher. Managers are added with AddManager and later fetched
 * with GetManager under the same key, so both calls must use the same string.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BelmeRio
{
    /// <summary>
    /// 门面：持有命令分发器和挂在同一个GameObject上的各个管理器
    /// </summary>
    public class Facade
    {
        protected IMessageDispatcher m_dispatcher;
        private GameObject m_GameManager;
        private Dictionary<string, object> m_Managers = new Dictionary<string, object>();

        protected Facade(string name)
        {
            m_GameManager = GameObject.Find(name);
            if (m_GameManager == null)
                m_GameManager = new GameObject(name);
            // InitEngine is virtual and is called here, so an override runs before the body of a
            // subclass constructor.
            InitEngine();
        }

        virtual protected void InitEngine(IMessageDispatcher dispatcher = null)
        {
            m_dispatcher = dispatcher != null ? dispatcher : new MessageDispatcher();
        }

        public void RegisterCommand(string commandName, Type commandType)
        {
            m_dispatcher.RegisterCommand(commandName, commandType);
        }

        public void RemoveMultiCommand(params string[] commandNames)
        {
            foreach (string commandName in commandNames)
                m_dispatcher.RemoveCommand(commandName);
        }

        public void SendMessageCommand(string commandName, object body)
        {
            m_dispatcher.SendMessageCommand(commandName, body);
        }

        /// <summary>
        /// 添加管理器到GameObject上，并以typeName保存
        /// </summary>
        public T AddManager<T>(string typeName) where T : Component
        {
            T manager = m_GameManager.AddComponent<T>();
            // Reusing a key replaces the table entry, but the earlier component stays on the
            // GameObject.
            m_Managers[typeName] = manager;
            return manager;
        }

        public T GetManager<T>(string typeName) where T : class
        {
            object manager;
            if (!m_Managers.TryGetValue(typeName, out manager))
                return null;
            // An absent key gives null, and so does a stored object that is not a T.
            return manager as T;
        }
    }
}
