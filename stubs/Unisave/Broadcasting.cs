// Stand-in for Unisave's broadcasting (server-to-client messages; the back end can't be had here):
// messages go in-process, JSON round-tripped, to the clients that attached to a subscription of the channel.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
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
        readonly SynchronizationContext context = SynchronizationContext.Current;
        bool warnOnOthers;

        internal UnisaveBroadcastingClient Owner { get; }
        internal ChannelSubscription Subscription { get; }

        internal MessageRouter(UnisaveBroadcastingClient owner, ChannelSubscription subscription)
        {
            Owner = owner;
            Subscription = subscription;
        }

        public MessageRouter Forward<TMessage>(Action<TMessage> handler) where TMessage : BroadcastingMessage
        {
            handlers[typeof(TMessage)] = m => handler((TMessage)m);
            return this;
        }

        public void ElseLogWarning() { warnOnOthers = true; }

        /// <summary>On the thread the router was made on, if that thread had a SynchronizationContext.</summary>
        internal void Deliver(BroadcastingMessage message)
        {
            if (context == null) Route(message);
            else context.Post(_ => Route(message), null);
        }

        void Route(BroadcastingMessage message)
        {
            if (handlers.TryGetValue(message.GetType(), out var handler)) handler(message);
            else if (warnOnOthers) UnityEngine.Debug.LogWarning("Broadcast " + message.GetType().Name + " on " + Subscription.ChannelName + " has no handler.");
        }
    }

    /// <summary>Stand-in-only: the in-process register of attached subscriptions.</summary>
    public static class BroadcastHub
    {
        static readonly List<MessageRouter> routers = new List<MessageRouter>();

        internal static void Attach(MessageRouter router)
        {
            lock (routers) routers.Add(router);
        }

        internal static void Send(string channelName, BroadcastingMessage message)
        {
            List<MessageRouter> targets;
            lock (routers)
            {
                routers.RemoveAll(r => r.Owner == null); // components destroyed since
                targets = routers.Where(r => r.Subscription.ChannelName == channelName).ToList();
            }
            foreach (var router in targets)
                router.Deliver((BroadcastingMessage)EntityStore.RoundTrip(message, message.GetType()));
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
