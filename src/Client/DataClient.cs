namespace QualaRix.Client;

using Microsoft.AspNetCore.SignalR.Client;
using QualaRix.Configuration;
using QualaRix.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

/// <summary>
/// Listens to the ProWatch data service for audit log rows of changed data.
/// </summary>
internal class DataClient : ISignalRClient
{
    private readonly HubConnection _connection;

    public DataClient(SystemProperties systemProperties, Action<List<PWAuditLog>> onAuditLogDataChanged)
    {
        _connection = new HubConnectionBuilder().WithUrl(systemProperties.ProWatchDataUrl).Build();
        _connection.On("AuditLogDataChanged", onAuditLogDataChanged);
    }

    public Task ConnectAsync() => _connection.StartAsync();

    public Task DisconnectAsync() => _connection.StopAsync();
}
