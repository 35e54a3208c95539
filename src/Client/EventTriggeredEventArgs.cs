/*
 * Carries one access-control event to the subscribers of an event notification.
 */
namespace QualaRix.Client;

using System;
using VideoOS.Platform.AccessControl.Plugin;

internal class EventTriggeredEventArgs : EventArgs
{
    public ACEvent Event { get; }

    public EventTriggeredEventArgs(ACEvent acEvent)
    {
        this.Event = acEvent;
    }
}
