// Stand-in for the notification server that NotificationService calls: it keeps the messages in
// memory and, for each user, which ones that user has read.
using System.Collections.Concurrent;
using Dravotra.Notifications.Models.Dto;
using Dravotra.Utilisateurs.Models.Entities;

var app = WebApplication.CreateBuilder(args).Build();
var messages = new ConcurrentDictionary<string, MessageData>();
var lus = new ConcurrentDictionary<(string Utilisateur, string IdNotification), bool>();

// The connected user: the Identifiant header, else the Identifiant cookie.
string Utilisateur(HttpRequest requete) =>
    string.IsNullOrEmpty(requete.Headers["Identifiant"]) ? requete.Cookies["Identifiant"] ?? "" : requete.Headers["Identifiant"].ToString();

IEnumerable<NotificationData> Notifications(HttpRequest requete)
{
    var utilisateur = Utilisateur(requete);
    return messages.Values.Where(message => message.Destinataires.Contains(utilisateur)).Select(message => new NotificationData
    {
        Id = message.Id, Tool = message.Tool, IdAgence = message.IdAgence, Message = message.Message,
        IsRead = lus.ContainsKey((utilisateur, message.Id))
    });
}

void MarquerLu(HttpRequest requete, Func<NotificationData, bool> filtre)
{
    foreach (var notification in Notifications(requete).Where(filtre))
        lus[(Utilisateur(requete), notification.Id)] = true;
}

var api = app.MapGroup("Server/Notification").AddEndpointFilter(async (context, next) =>
    Utilisateur(context.HttpContext.Request) == "" ? Results.Unauthorized() : await next(context));

api.MapPost("AddOrUpdate", (MessageData message) => { messages[message.Id] = message; });
api.MapGet("GetNotif", (string idNotification) => messages.GetValueOrDefault(idNotification));
api.MapGet("GetUserNotif", (HttpRequest requete, string idAgence) =>
    Notifications(requete).Where(notification => notification.IdAgence == idAgence));
api.MapGet("GetToolNotif", (HttpRequest requete, EDravotraTool tool, string idAgence) =>
    Notifications(requete).Where(notification => notification.Tool == tool && notification.IdAgence == idAgence));
api.MapPatch("SetToRead", (HttpRequest requete, string idNotification) =>
    MarquerLu(requete, notification => notification.Id == idNotification));
api.MapPatch("SetAllToRead", (HttpRequest requete, EDravotraTool tool) =>
    MarquerLu(requete, notification => notification.Tool == tool));
api.MapPatch("SetUserAllToRead", (HttpRequest requete) => MarquerLu(requete, _ => true));
api.MapGet("HasNewNotif", (HttpRequest requete) =>
    Notifications(requete).Any(notification => !notification.IsRead) ? "true" : "false");
api.MapDelete("DeleteNotif", (string idNotification) => { messages.TryRemove(idNotification, out _); });

app.Run();
