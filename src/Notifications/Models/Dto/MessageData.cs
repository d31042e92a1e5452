using Dravotra.Utilisateurs.Models.Entities;

namespace Dravotra.Notifications.Models.Dto;

public class MessageData
{
    public string Id { get; set; } = "";
    public EDravotraTool Tool { get; set; }
    public string IdAgence { get; set; } = "";
    public string Message { get; set; } = "";

    /// <summary>
    /// The identifiants of the users the message is for.
    /// </summary>
    public List<string> Destinataires { get; set; } = [];
}
