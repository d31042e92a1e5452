/*
 * Drives NotificationService through clients of an in-memory test server built by
 * WebApplicationFactory. Each user's service differs only by the Identifiant cookie its handler
 * sends, and Envoyer always posts as alice, then returns bob's service for the checks. The tests
 * cover replacement by Id, filtering by agency and tool, per-user read marks, AddOrUpdate naming
 * its user through a ClaimsPrincipal, and a NotSupportedException whenever a call names an
 * identifiant other than the cookie's.
 */
using System.Net;
using System.Security.Claims;
using Dravotra.Communs.Front;
using Dravotra.Notifications.Front.Services;
using Dravotra.Notifications.Models.Dto;
using Dravotra.Utilisateurs.Models.Entities;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.AspNetCore.Mvc.Testing.Handlers;

namespace Dravotra.Tests;

/// <summary>
/// NotificationService as its caller builds it, against a fresh stand-in server for each test.
/// </summary>
public class NotificationServiceTests : IDisposable
{
    /// <summary>
    /// xUnit makes one class instance per test, so each test gets its own host and starts with no
    /// messages or read marks.
    /// </summary>
    private readonly WebApplicationFactory<Program> _serveur = new();

    public void Dispose() => _serveur.Dispose();

    /// <summary>
    /// The service of a user whose browser sends the Identifiant cookie; no cookie when null.
    /// </summary>
    private NotificationService Service(string? identifiant)
    {
        // This matches the address the factory's clients use. The cookie is scoped to that same
        // host so that the container attaches it to requests.
        DravotraNotificationsConfig.ServerBaseUri = "http://localhost";
        var cookies = new CookieContainer();
        if (identifiant != null)
            cookies.Add(new Uri("http://localhost"), new Cookie("Identifiant", identifiant));
        // The cookie handler sits ahead of the in-memory server handler, so every request this
        // service sends carries the cookie, or none when identifiant is null.
        return new NotificationService(_serveur.CreateDefaultClient(new CookieContainerHandler(cookies)));
    }

    /// <summary>
    /// The text is derived from the id, so "2" gives "message 2", which the expected
    /// NotificationData in the tool test relies on.
    /// </summary>
    private static MessageData Message(string id, EDravotraTool tool, string idAgence, params string[] destinataires) =>
        new() { Id = id, Tool = tool, IdAgence = idAgence, Message = "message " + id, Destinataires = [.. destinataires] };

    /// <summary>
    /// Sending as alice but reading as bob shows that a listing follows Destinataires, not the
    /// sender.
    /// </summary>
    private async Task<NotificationService> Envoyer(params MessageData[] messages)
    {
        foreach (var message in messages)
            await Service("alice").AddOrUpdate(message);
        return Service("bob");
    }

    [Fact]
    public async Task AddOrUpdate_replaces_the_message_that_GetNotif_then_DeleteNotif_reach()
    {
        var misAJour = Message("1", EDravotraTool.Notifications, "B", "bob", "carole");
        // Id "1" is sent twice, and the expected result is the second version (agency B, bob and
        // carole), so the first version is replaced rather than kept alongside it.
        var bob = await Envoyer(Message("1", EDravotraTool.Utilisateurs, "A", "bob"), misAJour);

        Assert.Equivalent(misAJour, await bob.GetNotif("1"));
        await bob.DeleteNotif("1");
        Assert.Null(await bob.GetNotif("1"));
        // Once the message is deleted, bob's agency B list is empty too, so no per-user copy
        // outlives the message.
        Assert.Empty(await bob.GetUserNotif("B"));
    }

    [Fact]
    public async Task GetUserNotif_and_GetToolNotif_return_the_users_notifications_of_that_agency_and_tool()
    {
        // Bob is listed second on message 2, message 3 is in agency B, and message 4 is not for
        // bob, so only 1 and 2 should reach him in agency A.
        var bob = await Envoyer(Message("1", EDravotraTool.Notifications, "A", "bob"), Message("2", EDravotraTool.Utilisateurs, "A", "carole", "bob"),
            Message("3", EDravotraTool.Utilisateurs, "B", "bob"), Message("4", EDravotraTool.Utilisateurs, "A", "carole"));

        // Order() keeps the check independent of the order in which notifications come back.
        Assert.Equal(["1", "2"], (await bob.GetUserNotif("A")).Select(n => n.Id).Order());
        // IsRead stays false in the expected value because nothing has been marked read yet.
        Assert.Equivalent(new[] { new NotificationData { Id = "2", Tool = EDravotraTool.Utilisateurs, IdAgence = "A", Message = "message 2" } },
            await bob.GetToolNotif(EDravotraTool.Utilisateurs, "A"));
    }

    [Fact]
    public async Task SetToRead_SetAllToRead_and_SetUserAllToRead_mark_only_the_users_notifications_read()
    {
        var bob = await Envoyer(Message("1", EDravotraTool.Notifications, "A", "bob", "carole"), Message("2", EDravotraTool.Utilisateurs, "A", "bob"),
            Message("3", EDravotraTool.Notifications, "A", "bob"));
        async Task<IEnumerable<string>> Lues() => (await bob.GetUserNotif("A")).Where(n => n.IsRead).Select(n => n.Id).Order();

        await bob.SetToRead("1");
        Assert.Equal(["1"], await Lues());
        // Only message 2 is Utilisateurs, so 1 and 2 are now read while 3 stays unread, which
        // keeps HasNewNotif true.
        await bob.SetAllToRead(EDravotraTool.Utilisateurs);
        Assert.Equal(["1", "2"], await Lues());
        Assert.True(await bob.HasNewNotif());
        await bob.SetUserAllToRead();
        Assert.False(await bob.HasNewNotif());
        // Carole shares message 1 yet still has it unread, so bob's marks do not reach other
        // recipients.
        Assert.True(await Service("carole").HasNewNotif());
    }

    [Fact]
    public async Task AddOrUpdate_names_the_user_by_the_principal_and_is_refused_without_one_or_a_cookie()
    {
        // With no cookie, the only identity comes from the ClaimsPrincipal passed to the first
        // call.
        var anonyme = Service(null);
        await anonyme.AddOrUpdate(Message("1", EDravotraTool.Notifications, "A", "bob"),
            new ClaimsPrincipal(new ClaimsIdentity([new Claim(ClaimTypes.Name, "alice")], "test")));
        // This call has neither a cookie nor a principal, and the single-result assertion below
        // shows that this message is not stored.
        await anonyme.AddOrUpdate(Message("2", EDravotraTool.Notifications, "A", "bob"));

        Assert.Equal("1", Assert.Single(await Service("bob").GetUserNotif("A")).Id);
    }

    [Fact]
    public async Task Another_users_identifiant_is_refused_before_any_request()
    {
        // The cookie names bob, while each call below names carole. GetNotif is absent because it
        // takes no identifiant.
        var bob = Service("bob");

        await Assert.ThrowsAsync<NotSupportedException>(() => bob.DeleteNotif("1", "carole"));
        await Assert.ThrowsAsync<NotSupportedException>(() => bob.GetToolNotif(EDravotraTool.Notifications, "A", "carole"));
        await Assert.ThrowsAsync<NotSupportedException>(() => bob.GetUserNotif("A", "carole"));
        await Assert.ThrowsAsync<NotSupportedException>(() => bob.SetAllToRead(EDravotraTool.Notifications, "carole"));
        await Assert.ThrowsAsync<NotSupportedException>(() => bob.SetUserAllToRead("carole"));
        await Assert.ThrowsAsync<NotSupportedException>(() => bob.SetToRead("1", "carole"));
        await Assert.ThrowsAsync<NotSupportedException>(() => bob.HasNewNotif("carole"));
    }
}
