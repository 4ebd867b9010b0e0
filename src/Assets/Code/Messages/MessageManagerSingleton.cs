using System;
using System.Collections.Generic;
using Assets.Code.Messages.Impl;

namespace Assets.Code.Messages
{
    /// <summary>
    /// Carries the server's messages: each goes out as its type's code, then its fields, and comes
    /// in to every processor registered for its type.
    /// </summary>
    public class MessageManagerSingleton
    {
        private static MessageManagerSingleton s_Instance;

        /// <summary>
        /// A message type's code is its index here, so every client must list the same types in
        /// the same order.
        /// </summary>
        private readonly Type[] m_Types = {typeof (ServerPrepareGameMessage), typeof (ServerInGameMessage)};
        private readonly INetMessage[] m_Serializers = {new ServerPrepareGameNetMessage(), new ServerInGameNetMessage()};

        private readonly Dictionary<Type, List<Action<object>>> m_Processors = new Dictionary<Type, List<Action<object>>>();

        public static MessageManagerSingleton Instance
        {
            get { return s_Instance ?? (s_Instance = new MessageManagerSingleton()); }
        }

        public void AddMessageProcessor<T>(Action<T> processor)
        {
            List<Action<object>> list;
            if (!m_Processors.TryGetValue(typeof (T), out list))
            {
                list = new List<Action<object>>();
                m_Processors[typeof (T)] = list;
            }
            list.Add(m => processor((T) m));
        }

        /// <summary>
        /// Drops every processor, for a fresh scene whose components register again in Start.
        /// </summary>
        public void Reset()
        {
            m_Processors.Clear();
        }

        public void SerializeMessage(object msg, PhotonStream stream)
        {
            var code = Array.IndexOf(m_Types, msg.GetType());
            stream.SendNext(code);
            m_Serializers[code].Serialize(stream, msg);
        }

        public void ProcessMessage(PhotonStream stream)
        {
            // Nothing to read when the master had no message to write.
            var code = stream.ReceiveNext();
            if (code == null)
            {
                return;
            }
            DeliverMessage(m_Serializers[(int) code].Deserialize(stream));
        }

        /// <summary>
        /// Hands a message straight to its processors, as the master does for its own client, which
        /// gets nothing back through Photon.
        /// </summary>
        public void DeliverMessage(object msg)
        {
            List<Action<object>> list;
            if (!m_Processors.TryGetValue(msg.GetType(), out list))
            {
                return;
            }
            foreach (var processor in list.ToArray())
            {
                processor(msg);
            }
        }
    }
}
