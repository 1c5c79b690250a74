// Stand-in for R2API's sound, language and networking modules. Banks are read from disk and kept by
// id (the sound engine itself is a stand-in); messages to clients are serialized and kept until the
// host lets a client receive them, as there is no second game to send them to.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using R2API.Networking.Interfaces;
using UnityEngine;
using UnityEngine.Networking;

namespace R2API
{
    public static class SoundAPI
    {
        public static class SoundBanks
        {
            private static uint lastBankID;
            private static readonly Dictionary<uint, string> loaded = new Dictionary<uint, string>();

            /// <summary>Reads the bank file, so a missing bank throws, and returns the new bank's id.</summary>
            public static uint Add(string bankPath)
            {
                File.ReadAllBytes(bankPath);
                loaded[++lastBankID] = Path.GetFileName(bankPath);
                Console.WriteLine($"bank loaded: {loaded[lastBankID]} (#{lastBankID})");
                return lastBankID;
            }

            public static void Remove(uint bankID)
            {
                if (!loaded.TryGetValue(bankID, out var file)) return;
                loaded.Remove(bankID);
                Console.WriteLine($"bank unloaded: {file}");
            }
        }
    }

    public static class LanguageAPI
    {
        /// <summary>There is one language table here, so the language is not kept.</summary>
        public static void Add(string key, string value, string language) => RoR2.Language.strings[key] = value;
    }
}

namespace R2API.Networking
{
    public enum NetworkDestination : byte
    {
        Clients = 1
    }

    public static class NetworkingAPI
    {
        private static readonly Dictionary<string, Func<INetMessage>> messageTypes = new Dictionary<string, Func<INetMessage>>();
        internal static readonly List<byte[]> sentToClients = new List<byte[]>();

        public static void RegisterMessageType<TMessage>() where TMessage : INetMessage, new()
        {
            messageTypes[typeof(TMessage).FullName] = () => new TMessage();
        }

        /// <summary>
        /// Stand-in only: this game becomes a client and receives, in order, what the host sent so
        /// far, each message made anew from its registered type and its bytes.
        /// </summary>
        public static void ReceiveAsClient()
        {
            NetworkServer.active = false;
            foreach (var bytes in sentToClients.ToList())
            {
                var reader = new NetworkReader(bytes);
                var message = messageTypes[reader.ReadString()]();
                message.Deserialize(reader);
                message.OnReceived();
            }
            sentToClients.Clear();
        }
    }
}

namespace R2API.Networking.Interfaces
{
    public interface ISerializableObject
    {
        void Serialize(NetworkWriter writer);
        void Deserialize(NetworkReader reader);
    }

    public interface INetMessage : ISerializableObject
    {
        void OnReceived();
    }

    public static class NetMessageExtensions
    {
        /// <summary>Keeps the message's type and bytes for the clients.</summary>
        public static void Send(this INetMessage message, NetworkDestination destination)
        {
            var writer = new NetworkWriter();
            writer.Write(message.GetType().FullName);
            message.Serialize(writer);
            NetworkingAPI.sentToClients.Add(writer.ToArray());
        }
    }
}

namespace R2API.Utils
{
    public static class NetworkExtensions
    {
        /// <summary>A game object travels as its id; 0 stands for none.</summary>
        public static void Write(this NetworkWriter writer, GameObject gameObject) => writer.writer.Write(gameObject ? gameObject.id : 0u);

        /// <summary>The live object with the id read, or null where it is gone.</summary>
        public static GameObject ReadGameObject(this NetworkReader reader)
        {
            var id = reader.reader.ReadUInt32();
            return GameObject.live.FirstOrDefault(o => o.id == id);
        }
    }
}
