/*
 * Carries an alarm update to subscribers: the event id of the alarm and the update request made
 * for it.
 */
namespace QualaRix.Client;

using System;
using VideoOS.Platform.AccessControl.Alarms;

internal class AlarmUpdatedEventArgs : EventArgs
{
    public string EventId { get; }
    public ACAlarmUpdateRequest Request { get; }

    public AlarmUpdatedEventArgs(string eventId, ACAlarmUpdateRequest request)
    {
        this.EventId = eventId;
        this.Request = request;
    }
}
