// Stand-in for Unisave's broadcasting (server-to-client messages; the back end can't be had here):
// a message is a JSON file in the store's broadcasts/<channel> folder, and each running program's clients
// attached to a subscription of the channel pick up the files new to them on the frame loop.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Unisave.Broadcasting;

namespace Unisave.Broadcasting
{
    /// <summary>A channel type; the subclass names its channels through SpecificChannel.From.</summary>
    public abstract class BroadcastingChannel { }

    public abstract class BroadcastingMessage { }

    public class SpecificChannel
    {
        public string ChannelName { get; }

        SpecificChannel(string channelName) { ChannelName = channelName; }

        public static SpecificChannel From<TChannel>() where TChannel : BroadcastingChannel
            => new SpecificChannel(typeof(TChannel).Name);

        /// <summary>Server side: lets a client listen to this channel (hand it the returned subscription).</summary>
        public ChannelSubscription CreateSubscription()
            => new ChannelSubscription { ChannelName = ChannelName, SubscriptionId = Guid.NewGuid().ToString("N") };

        /// <summary>Server side: delivers the message to every client attached to a subscription of this channel.</summary>
        public void Send(BroadcastingMessage message) => BroadcastHub.Send(ChannelName, message);
    }

    /// <summary>Plain data, so it can travel back from a facet.</summary>
    public class ChannelSubscription
    {
        public string ChannelName { get; set; }
        public string SubscriptionId { get; set; }
    }

    /// <summary>A component that receives broadcasts.</summary>
    public abstract class UnisaveBroadcastingClient : UnityEngine.MonoBehaviour
    {
        protected MessageRouter FromSubscription(ChannelSubscription subscription)
        {
            var router = new MessageRouter(this, subscription);
            BroadcastHub.Attach(router);
            return router;
        }
    }

    /// <summary>Sends each message of a subscription to the handler for its type.</summary>
    public class MessageRouter
    {
        readonly Dictionary<Type, Action<BroadcastingMessage>> handlers = new Dictionary<Type, Action<BroadcastingMessage>>();
        bool warnOnOthers;

        internal UnisaveBroadcastingClient Owner { get; }
        internal ChannelSubscription Subscription { get; }
        /// <summary>The channel's message files this router has had (those sent before it attached count as had).</summary>
        internal HashSet<string> Seen { get; }

        internal MessageRouter(UnisaveBroadcastingClient owner, ChannelSubscription subscription)
        {
            Owner = owner;
            Subscription = subscription;
            Seen = new HashSet<string>(BroadcastHub.Files(subscription.ChannelName));
        }

        public MessageRouter Forward<TMessage>(Action<TMessage> handler) where TMessage : BroadcastingMessage
        {
            handlers[typeof(TMessage)] = m => handler((TMessage)m);
            return this;
        }

        public void ElseLogWarning() { warnOnOthers = true; }

        internal void Route(BroadcastingMessage message)
        {
            if (handlers.TryGetValue(message.GetType(), out var handler)) handler(message);
            else if (warnOnOthers) UnityEngine.Debug.LogWarning("Broadcast " + message.GetType().Name + " on " + Subscription.ChannelName + " has no handler.");
        }
    }

    /// <summary>Stand-in-only: the message files in the store, and this process's register of attached subscriptions,
    /// polled each frame on the main thread.</summary>
    public static class BroadcastHub
    {
        static readonly List<MessageRouter> routers = new List<MessageRouter>();

        static BroadcastHub() { UnityEngine.EngineLoop.Updating += Poll; }

        static string Folder(string channelName) => Path.Combine(EntityStore.Directory, "broadcasts", channelName);

        internal static string[] Files(string channelName)
            => Directory.Exists(Folder(channelName)) ? Directory.GetFiles(Folder(channelName), "*.json") : new string[0];

        internal static void Attach(MessageRouter router)
        {
            lock (routers) routers.Add(router);
        }

        internal static void Send(string channelName, BroadcastingMessage message)
        {
            Directory.CreateDirectory(Folder(channelName));
            var file = new JObject { ["type"] = message.GetType().AssemblyQualifiedName, ["message"] = JObject.FromObject(message, EntityStore.Serializer) };
            EntityStore.WriteAtomically(Path.Combine(Folder(channelName), $"{DateTime.UtcNow.Ticks}-{Guid.NewGuid():N}.json"), file.ToString());
        }

        /// <summary>Each attached router gets the files of its channel it hasn't had, oldest first, each once.</summary>
        static void Poll()
        {
            List<MessageRouter> targets;
            lock (routers)
            {
                routers.RemoveAll(r => r.Owner == null); // components destroyed since
                targets = routers.ToList();
            }
            foreach (var router in targets)
                foreach (var path in Files(router.Subscription.ChannelName).OrderBy(f => f, StringComparer.Ordinal).Where(router.Seen.Add))
                {
                    var file = EntityStore.ReadDocument(path);
                    router.Route((BroadcastingMessage)file["message"].ToObject(Type.GetType((string)file["type"]), EntityStore.Serializer));
                }
        }

        /// <summary>Forget every subscription (between tests).</summary>
        public static void Reset()
        {
            lock (routers) routers.Clear();
        }
    }
}

namespace Unisave.Facades
{
    public static class Broadcast
    {
        public static TChannel Channel<TChannel>() where TChannel : BroadcastingChannel, new() => new TChannel();
    }
}
