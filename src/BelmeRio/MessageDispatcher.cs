/*
 * Keeps a name-to-type table. Registering again under a name replaces its type, removing an absent
 * name does nothing, and sending an unknown name is silently ignored.
 */
using System;
using System.Collections.Generic;

namespace BelmeRio
{
    public interface IMessageDispatcher
    {
        void RegisterCommand(string commandName, Type commandType);
        void RemoveCommand(string commandName);
        void SendMessageCommand(string commandName, object body);
    }

    /// <summary>
    /// 命令基类，每次发送消息都会新建一个实例并执行
    /// </summary>
    public abstract class ControllerCommand
    {
        public abstract void Execute(object body);
    }

    public class MessageDispatcher : IMessageDispatcher
    {
        private Dictionary<string, Type> m_Commands = new Dictionary<string, Type>();

        public void RegisterCommand(string commandName, Type commandType)
        {
            m_Commands[commandName] = commandType;
        }

        public void RemoveCommand(string commandName)
        {
            m_Commands.Remove(commandName);
        }

        public void SendMessageCommand(string commandName, object body)
        {
            Type commandType;
            if (m_Commands.TryGetValue(commandName, out commandType))
                ((ControllerCommand)Activator.CreateInstance(commandType)).Execute(body);
        }
    }
}
