namespace QualaRix.Client;

using System;
using VideoOS.Platform.AccessControl.Alarms;

/// <summary>
/// Passes alarm states between ProWatch and the platform's alarms: dispositions from ProWatch
/// update the alarms raised from that event, and an operator's acknowledge (state 4) or clear
/// (state 11) in the platform is sent to ProWatch.
/// </summary>
internal class AlarmSynchronizer
{
    private readonly ProWatchClient _client;
    private readonly ACAlarmRepository _repository;

    public AlarmSynchronizer(ProWatchClient client, ACAlarmRepository repository)
    {
        _client = client;
        _repository = repository;
        _client.AlarmDispositionChanged += _client_AlarmDispositionChanged;
        _repository.AlarmUpdatedByOperator += _repository_AlarmUpdatedByOperator;
    }

    public void Close()
    {
        _client.AlarmDispositionChanged -= _client_AlarmDispositionChanged;
        _repository.AlarmUpdatedByOperator -= _repository_AlarmUpdatedByOperator;
    }

    private void _client_AlarmDispositionChanged(object sender, AlarmUpdatedEventArgs e)
    {
        if (!Licensing.IsLicenseOk)
        {
            Logger.Instance.LogError($"License is not valid. Alarm state of event {e.EventId} is not passed to the alarms.");
            return;
        }

        _repository.UpdateAlarmsFromEventIds([e.EventId], e.Request);
    }

    /// <summary>
    /// async void, so any exception must be caught inside.
    /// </summary>
    private async void _repository_AlarmUpdatedByOperator(object sender, ACAlarmUpdatedEventArgs e)
    {
        if (!Licensing.IsLicenseOk)
        {
            Logger.Instance.LogError($"License is not valid. Alarm state of event {e.EventId} is not sent to ProWatch.");
            return;
        }

        try
        {
            switch (e.Request.State)
            {
                case 4:
                    await _client.AcknowledgeAlarm(e.EventId);
                    break;
                case 11:
                    await _client.ClearAlarm(e.EventId);
                    break;
            }
        }
        catch (Exception ex)
        {
            Logger.Instance.LogException(ex, $"Failed to send alarm state {e.Request.State} of event {e.EventId} to ProWatch");
        }
    }
}
