// Stand-in for the host SDK's alarm types (namespace VideoOS.Platform.AccessControl.Alarms): the
// host's repository of alarms raised from the plug-in's events. The host is not rebuilt; the
// repository keeps one state an event id, and an operator's change raises an event that the
// plug-in's own updates do not.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace VideoOS.Platform.AccessControl.Alarms
{
    public class ACAlarmUpdateRequest
    {
        public int? State { get; set; }
    }

    public class ACAlarmUpdatedEventArgs : EventArgs
    {
        public ACAlarmUpdatedEventArgs(string eventId, ACAlarmUpdateRequest request)
        {
            EventId = eventId;
            Request = request;
        }

        public string EventId { get; }
        public ACAlarmUpdateRequest Request { get; }
    }

    public class ACAlarmRepository
    {
        private readonly ConcurrentDictionary<string, int?> _states = new ConcurrentDictionary<string, int?>();

        public event EventHandler<ACAlarmUpdatedEventArgs> AlarmUpdatedByOperator;

        public void UpdateAlarmsFromEventIds(IEnumerable<string> eventIds, ACAlarmUpdateRequest request)
        {
            foreach (var eventId in eventIds)
            {
                _states[eventId] = request.State;
            }
        }

        /// <summary>
        /// An operator changes the alarm raised from an event in the host.
        /// </summary>
        public void UpdateAlarmByOperator(string eventId, ACAlarmUpdateRequest request)
        {
            _states[eventId] = request.State;
            AlarmUpdatedByOperator?.Invoke(this, new ACAlarmUpdatedEventArgs(eventId, request));
        }

        public int? GetAlarmState(string eventId) => _states.TryGetValue(eventId, out var state) ? state : null;
    }
}
