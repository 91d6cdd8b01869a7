using Realms;
using System;
using System.Threading.Tasks;
using Unisave.Broadcasting;
using Unisave.Facades;
using UnityEngine;
using UnityEngine.Events;

public class UnisaveEntityBroadcastListener : UnisaveBroadcastingClient
{
    [SerializeField] private UnityEvent onEntityUpdateReceived;

    private ChannelSubscription _subscription;

    private void Start()
    {

        // Subscribing here and checking current state covers both starting online and coming
        // online later.
        Internet.OnInternetAvailabilityChanged+= HandleInternetChange;

        if (Internet.internetAvailable)
        {
            SubscribeWhenOnline();
        }
    }

    private void HandleInternetChange(bool isOnline)
    {
        if (isOnline)
        {
            // The returned task is not awaited; errors from the call are not observed here.
            SubscribeWhenOnline();
        }
    }

    private async Task SubscribeWhenOnline()
    {
       
        // Prevents a second subscription when connectivity flips repeatedly, once the first call
        // has finished.
        if(_subscription != null)
        {
            return;
        }

        // The field is only set after the await, so two calls during the wait can both subscribe.
        _subscription = await OnFacet<FacetSync>.CallAsync<ChannelSubscription>("SubscribeToBroadcast");

        FromSubscription(_subscription)
            .Forward<EntityUpdatedMessage>(HandleEntityUpdate)
            .ElseLogWarning();
    }

    void HandleEntityUpdate(EntityUpdatedMessage msg)
    {
        Debug.Log("Message in" + msg.orginator);

        // Every client receives its own broadcasts; messages from this computer are dropped so
        // local edits don't trigger a reload.
        if (msg.orginator == Util.GetComputerID())
        {
            Debug.Log("Ignoring local sync call");
            return; // Ignore messages sent by this client
        }
        Debug.Log($"Received hailing from  {msg.orginator} , date stamp {msg.dateTime}");

        onEntityUpdateReceived.Invoke();
    }


}
