/*
 * Calls the server's notification endpoints over HTTP from a browser WebAssembly client. Each
 * method builds a URL from the configured base address plus an action name, adds query parameters
 * or a JSON body, applies the browser settings from the extension at the bottom, sends the request
 * and, where a value is returned, reads the response body. Methods taking an identifiant reject
 * any non-blank value before sending anything.
 */
using System.Security.Claims;
using Dravotra.Abstractions.Extents;
using Dravotra.Communs.Front;
using Dravotra.Notifications.Abstractions.IServices;
using Dravotra.Notifications.Models.Dto;
using Dravotra.Utilisateurs.Models.Entities;
using Hydra.Http;
using Hydra.Http.Body;
using Hydra.Http.Extents;
using Hydra.Uri.Extents;
using Microsoft.AspNetCore.Components.WebAssembly.Http;

namespace Dravotra.Notifications.Front.Services;

public class NotificationService : INotificationService
{
    // ReSharper disable once InconsistentNaming
    private HttpClient _client;

    /// <summary>
    /// This is read once in the constructor, so the static ServerBaseUri must be set before the
    /// service is created; later changes do not reach existing instances.
    /// </summary>
    private readonly string _dravotraServerUrl;

    public NotificationService(HttpClient httpClient)
    {
        _client = httpClient;
        _dravotraServerUrl = DravotraNotificationsConfig.ServerBaseUri;
    }

    public async Task AddOrUpdate(MessageData notification, ClaimsPrincipal? claimsPrincipal = null)
    {
        // The whole MessageData goes as a JSON body; this is the only method here that sends a
        // body rather than URL parameters.
        IBody body = new JsonBody() { Data = notification };
        var url = GetBasePathController().Combine("AddOrUpdate");
        RequestBuilder requestBuilder = RequestBuilder.Create().SetUrl(url).SetBody(body).SetMethod(HttpMethod.Post);
        // Headers from the principal are added only when one is passed; otherwise the request
        // carries only the browser credentials enabled by ConfigureRequestMessage.
        if (claimsPrincipal != null)
        {
            requestBuilder.SetHeaders(claimsPrincipal.GenerateHeaders());
        }
        var requestMessage = await requestBuilder.Build();

        // This must run after Build because it works on the finished HttpRequestMessage; every
        // method repeats this step before sending.
        requestMessage.ConfigureRequestMessage();

        await _client.SendAsync(requestMessage);
    }

    public async Task DeleteNotif(string idNotification, string? identifiant = null)
    {
        // Any non-blank identifiant throws NotSupportedException before a request is built, while
        // null, empty or whitespace-only values pass; every method here that takes an identifiant
        // opens with the same guard.
        if (!String.IsNullOrWhiteSpace(identifiant))
            throw new NotSupportedException("On ne peut récupérer les informations de l'utilisateur connecté");

        var url = GetBasePathController().Combine("DeleteNotif");
        var parameters = new Dictionary<string, object?>();

        // The key names are sent with the URL as given, so they must match the parameter names the
        // server action expects.
        parameters["idNotification"] = idNotification;

        var requestMessage = await RequestBuilder.Create()
            .SetUrl(url).SetMethod(HttpMethod.Delete).SetUrlParameters(parameters).Build();

        requestMessage.ConfigureRequestMessage();

        await _client.SendAsync(requestMessage);
    }

    public async Task<MessageData?> GetNotif(string idNotification)
    {
        var url = GetBasePathController().Combine("GetNotif");
        var parameters = new Dictionary<string, object?>();

        parameters["idNotification"] = idNotification;

        var requestMessage = await RequestBuilder.Create()
            .SetUrl(url).SetMethod(HttpMethod.Get).SetUrlParameters(parameters).Build();

        requestMessage.ConfigureRequestMessage();

        // The first await waits for the HTTP response and the second for its body to be read as
        // MessageData.
        return await (await _client.SendAsync(requestMessage)).ReadJsonContent<MessageData>();
    }

    public async Task<IEnumerable<NotificationData>> GetToolNotif(EDravotraTool tool, string idAgence, string? identifiant = null)
    {
        if (!String.IsNullOrWhiteSpace(identifiant))
            throw new NotSupportedException("On ne peut récupérer les informations de l'utilisateur connecté");

        var url = GetBasePathController().Combine("GetToolNotif");
        var parameters = new Dictionary<string, object?>();

        // The enum is stored as an object, so SetUrlParameters decides how it is written into the
        // URL.
        parameters["tool"] = tool;
        parameters["idAgence"] = idAgence;

        var requestMessage = await RequestBuilder.Create()
            .SetUrl(url).SetMethod(HttpMethod.Get).SetUrlParameters(parameters).Build();

        requestMessage.ConfigureRequestMessage();

        return await (await _client.SendAsync(requestMessage)).ReadJsonContent<IEnumerable<NotificationData>>();
    }

    public async Task<IEnumerable<NotificationData>> GetUserNotif(string idAgence, string? identifiant = null)
    {
        if (!String.IsNullOrWhiteSpace(identifiant))
            throw new NotSupportedException("On ne peut récupérer les informations de l'utilisateur connecté");

        var url = GetBasePathController().Combine("GetUserNotif");
        var parameters = new Dictionary<string, object?>();

        parameters["idAgence"] = idAgence;

        var requestMessage = await RequestBuilder.Create()
            .SetUrl(url).SetMethod(HttpMethod.Get).SetUrlParameters(parameters).Build();

        requestMessage.ConfigureRequestMessage();

        return await (await _client.SendAsync(requestMessage)).ReadJsonContent<IEnumerable<NotificationData>>();
    }

    public async Task SetAllToRead(EDravotraTool tool, string? identifiant = null)
    {
        if (!String.IsNullOrWhiteSpace(identifiant))
            throw new NotSupportedException("On ne peut récupérer les informations de l'utilisateur connecté");

        var url = GetBasePathController().Combine("SetAllToRead");
        var parameters = new Dictionary<string, object?>();

        parameters["tool"] = tool;

        // PATCH is used for the read-marking calls: SetAllToRead is scoped by tool, SetToRead by
        // notification id, and SetUserAllToRead sends no parameters.
        var requestMessage = await RequestBuilder.Create()
            .SetUrl(url).SetMethod(HttpMethod.Patch).SetUrlParameters(parameters).Build();

        requestMessage.ConfigureRequestMessage();

        await _client.SendAsync(requestMessage);
    }

    public async Task SetUserAllToRead(string? identifiant = null)
    {
        if (!String.IsNullOrWhiteSpace(identifiant))
            throw new NotSupportedException("On ne peut récupérer les informations de l'utilisateur connecté");

        var url = GetBasePathController().Combine("SetUserAllToRead");

        var requestMessage = await RequestBuilder.Create()
            .SetUrl(url).SetMethod(HttpMethod.Patch).Build();

        requestMessage.ConfigureRequestMessage();

        await _client.SendAsync(requestMessage);
    }

    public async Task SetToRead(string idNotification, string? identifiant = null)
    {
        if (!String.IsNullOrWhiteSpace(identifiant))
            throw new NotSupportedException("On ne peut récupérer les informations de l'utilisateur connecté");

        var url = GetBasePathController().Combine("SetToRead");
        var parameters = new Dictionary<string, object?>();

        parameters["idNotification"] = idNotification;

        var requestMessage = await RequestBuilder.Create()
            .SetUrl(url).SetMethod(HttpMethod.Patch).SetUrlParameters(parameters).Build();

        requestMessage.ConfigureRequestMessage();

        await _client.SendAsync(requestMessage);
    }

    public async Task<bool> HasNewNotif(string? identifiant = null)
    {
        if (!String.IsNullOrWhiteSpace(identifiant))
            throw new NotSupportedException("On ne peut récupérer les informations de l'utilisateur connecté");

        var url = GetBasePathController().Combine("HasNewNotif");

        var requestMessage = await RequestBuilder.Create()
            .SetUrl(url).SetMethod(HttpMethod.Get).Build();

        requestMessage.ConfigureRequestMessage();

        // Boolean.Parse accepts only "true" or "false", ignoring case and surrounding whitespace,
        // so any other body, such as "1" or an error page, throws FormatException.
        return Boolean.Parse(await (await _client.SendAsync(requestMessage)).ReadContentAsString());
    }

    Uri GetBasePathController()
    {
        // A new Uri is built on every call from the stored string, and it throws
        // UriFormatException unless the base is an absolute URI, which the default "Undefined" is
        // not.
        return new Uri(_dravotraServerUrl).Combine("Server", "Notification");
    }
}

/// <summary>
/// NotificationService calls this on each request after Build and before SendAsync.
/// </summary>
public static class HttpRequestMessageExtent
{
    public static void ConfigureRequestMessage(this HttpRequestMessage request)
    {
        // Cors mode lets the browser call a server on another origin, and Include makes fetch send
        // cookies cross-origin, which the default same-origin credentials setting would leave out.
        request.SetBrowserRequestMode(BrowserRequestMode.Cors);
        request.SetBrowserRequestCredentials(BrowserRequestCredentials.Include);
    }
}
