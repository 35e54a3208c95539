namespace QualaRix.Client;

using System.Threading.Tasks;

/// <summary>
/// A connection to one of the ProWatch SignalR services.
/// </summary>
internal interface ISignalRClient
{
    Task ConnectAsync();

    Task DisconnectAsync();
}
