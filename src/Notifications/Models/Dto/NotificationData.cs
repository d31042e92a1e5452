using Dravotra.Utilisateurs.Models.Entities;

namespace Dravotra.Notifications.Models.Dto;

/// <summary>
/// One user's view of a message.
/// </summary>
public class NotificationData
{
    public string Id { get; set; } = "";
    public EDravotraTool Tool { get; set; }
    public string IdAgence { get; set; } = "";
    public string Message { get; set; } = "";
    public bool IsRead { get; set; }
}
