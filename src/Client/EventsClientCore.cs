namespace QualaRix.Client;

using Microsoft.AspNetCore.SignalR.Client;
using QualaRix.Configuration;
using QualaRix.Models;
using System;
using System.Threading.Tasks;

/// <summary>
/// Listens to the ProWatch events service for events and alarm dispositions, and reports when the
/// connection is made and when it closes or cannot be made.
/// </summary>
internal class EventsClientCore : ISignalRClient
{
    private readonly HubConnection _connection;
    private readonly Action _onConnected;
    private readonly Action _onDisconnected;

    public EventsClientCore(SystemProperties systemProperties, Action onConnected, Action onDisconnected, Action<PWEvent> onEvent, Action<PWEventDisposition> onAlarmDisposition)
    {
        _onConnected = onConnected;
        _onDisconnected = onDisconnected;
        _connection = new HubConnectionBuilder().WithUrl(systemProperties.ProWatchEventsUrl).Build();
        _connection.On("Event", onEvent);
        _connection.On("AlarmDisposition", onAlarmDisposition);
        _connection.Closed += _ =>
        {
            _onDisconnected();
            return Task.CompletedTask;
        };
    }

    public async Task ConnectAsync()
    {
        try
        {
            await _connection.StartAsync();
        }
        catch (Exception)
        {
            _onDisconnected();
            throw;
        }

        _onConnected();
    }

    public Task DisconnectAsync() => _connection.StopAsync();
}
