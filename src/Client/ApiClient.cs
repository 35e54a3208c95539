/*
 * Wraps the server's REST API. Each public method builds a relative path, escaping any id, and
 * hands it to SendAsync. SendAsync adds the base URL and Basic credentials, and it throws
 * ApiClientException when the status is not a success. GetAsync then parses the returned body as
 * JSON into the requested model. All reader commands share one POST helper whose path ends in the
 * command name, and photo and status calls unwrap one field of a wrapper object.
 */
namespace QualaRix.Client;

using QualaRix.Configuration;
using QualaRix.Models;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

/// <summary>
/// Calls the ProWatch REST API. The URL and the credentials are read from SystemProperties on each
/// call, because the host sets them after the client is created.
/// </summary>
internal class ApiClient
{
    /// <summary>
    /// Shared by every call; case-insensitive matching lets the server's JSON property names bind
    /// whatever their case.
    /// </summary>
    private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };

    private readonly SystemProperties _systemProperties;
    /// <summary>
    /// One client serves all calls until Close disposes it; any call after Close fails.
    /// </summary>
    private readonly HttpClient _httpClient = new HttpClient();

    public ApiClient(SystemProperties systemProperties)
    {
        _systemProperties = systemProperties;
    }

    public void Close()
    {
        _httpClient.Dispose();
    }

    public Task<IEnumerable<PWUser>> GetUsersAsync() => GetAsync<IEnumerable<PWUser>>("users");

    public Task<IEnumerable<PWSite>> GetSitesAsync() => GetAsync<IEnumerable<PWSite>>("sites");

    /// <summary>
    /// EscapeDataString keeps an id containing '/' or '?' inside one path segment; a null id throws
    /// here.
    /// </summary>
    public Task<IEnumerable<PWPanel>> GetPanelsAsync(string siteId) => GetAsync<IEnumerable<PWPanel>>($"sites/{Uri.EscapeDataString(siteId)}/panels");

    public Task<IEnumerable<PWLogicalDevice>> GetLogicalDevicesForPanelAsync(string panelId, bool includeHardware) =>
        GetAsync<IEnumerable<PWLogicalDevice>>($"panels/{Uri.EscapeDataString(panelId)}/logicaldevices?includeHardware={(includeHardware ? "true" : "false")}");

    public Task<IEnumerable<PWEventType>> GetEventTypesAsync() => GetAsync<IEnumerable<PWEventType>>("eventtypes");

    public Task<IEnumerable<PWBadgeType>> GetBadgeTypesAsync() => GetAsync<IEnumerable<PWBadgeType>>("badgetypes");

    public Task<IEnumerable<PWBadge>> GetBadgesAsync() => GetAsync<IEnumerable<PWBadge>>("badges");

    public Task<PWBadge> GetBadgeAsync(string badgeId, bool includePhoto) =>
        GetAsync<PWBadge>($"badges/{Uri.EscapeDataString(badgeId)}?includePhoto={(includePhoto ? "true" : "false")}");

    public async Task<string> GetBadgePhotoAsync(string badgeId)
    {
        var photo = await GetAsync<PWBadgePhoto>($"badges/{Uri.EscapeDataString(badgeId)}/photo");
        // A body of JSON null deserialises to null, so this returns null rather than throwing.
        return photo?.BlobValue;
    }

    public async Task<PWReaderStatus> GetHardwareStatusReader(string readerId)
    {
        // A null reader id becomes an empty segment, giving readers//status.
        var status = await GetAsync<PWReaderStatusObject>($"readers/{Uri.EscapeDataString(readerId ?? "")}/status");
        return status?.readerStatus;
    }

    /// <summary>
    /// The body is an anonymous object, so the JSON sent has a single AlarmState property.
    /// </summary>
    public Task PutAlarmStateAsync(string eventId, pwAlarmState alarmState) =>
        SendAsync(HttpMethod.Put, $"alarms/{Uri.EscapeDataString(eventId)}", new { AlarmState = alarmState });

    public Task PostLockCommandAsync(string readerId) => PostReaderCommandAsync(readerId, "lock");

    public Task PostUnlockCommandAsync(string readerId) => PostReaderCommandAsync(readerId, "unlock");

    public Task PostMomentaryUnlockCommandAsync(string readerId) => PostReaderCommandAsync(readerId, "momentaryunlock");

    public Task PostReenableCommandAsync(string readerId) => PostReaderCommandAsync(readerId, "reenable");

    public Task PostMaskCommandAsync(string readerId) => PostReaderCommandAsync(readerId, "mask");

    public Task PostUnMaskCommandAsync(string readerId) => PostReaderCommandAsync(readerId, "unmask");

    /// <summary>
    /// The seconds travel in the query string appended after the command name.
    /// </summary>
    public Task PostTimeOverrideCommandAsync(string readerId, int seconds) => PostReaderCommandAsync(readerId, $"timeoverride?seconds={seconds}");

    private Task PostReaderCommandAsync(string readerId, string command) =>
        SendAsync(HttpMethod.Post, $"readers/{Uri.EscapeDataString(readerId ?? "")}/{command}");

    private async Task<T> GetAsync<T>(string path)
    {
        var json = await SendAsync(HttpMethod.Get, path);
        // An empty or malformed body makes Deserialize throw JsonException, which reaches the
        // caller.
        return JsonSerializer.Deserialize<T>(json, JsonOptions);
    }

    /// <summary>
    /// Returns the response body; a response without success throws ApiClientException with its
    /// status code.
    /// </summary>
    private async Task<string> SendAsync(HttpMethod method, string path, object body = null)
    {
        var baseUrl = _systemProperties.ProWatchApiUrl.EndsWith("/") ? _systemProperties.ProWatchApiUrl : _systemProperties.ProWatchApiUrl + "/";
        using var request = new HttpRequestMessage(method, new Uri(new Uri(baseUrl), path));
        // With user admin and password pw the header value is the Base64 of admin:pw.
        var credentials = Convert.ToBase64String(Encoding.UTF8.GetBytes($"{_systemProperties.AdminUser}:{_systemProperties.AdminPassword}"));
        request.Headers.Authorization = new AuthenticationHeaderValue("Basic", credentials);
        if (body != null)
        {
            request.Content = new StringContent(JsonSerializer.Serialize(body), Encoding.UTF8, "application/json");
        }

        using var response = await _httpClient.SendAsync(request);
        var content = await response.Content.ReadAsStringAsync();
        if (!response.IsSuccessStatusCode)
        {
            // The message names the method, the path, the numeric status and its reason phrase,
            // and the status code travels with the exception.
            throw new ApiClientException($"{method} {path} failed with {(int)response.StatusCode} {response.ReasonPhrase}", response.StatusCode);
        }

        return content;
    }
}
