// The library's caller, as a Blazor app's startup would be: sets the server address, creates the
// service with an HttpClient that sends the Identifiant cookie, sends a message to that user, then
// prints the user's notifications of the agency.
// Arguments: server address, user identifiant, agency, message text.
using System.Net;
using Dravotra.Communs.Front;
using Dravotra.Notifications.Front.Services;
using Dravotra.Notifications.Models.Dto;
using Dravotra.Utilisateurs.Models.Entities;

var (serveur, identifiant, idAgence, texte) = (args[0], args[1], args[2], args[3]);
DravotraNotificationsConfig.ServerBaseUri = serveur;
var cookies = new CookieContainer();
cookies.Add(new Uri(serveur), new Cookie("Identifiant", identifiant));
var service = new NotificationService(new HttpClient(new HttpClientHandler { CookieContainer = cookies }));

await service.AddOrUpdate(new MessageData
{
    Id = Guid.NewGuid().ToString(), Tool = EDravotraTool.Notifications, IdAgence = idAgence, Message = texte,
    Destinataires = [identifiant]
});
foreach (var notification in await service.GetUserNotif(idAgence))
    Console.WriteLine($"{notification.Tool} {notification.IdAgence}: {notification.Message} (read: {notification.IsRead})");
Console.WriteLine($"HasNewNotif: {await service.HasNewNotif()}");
