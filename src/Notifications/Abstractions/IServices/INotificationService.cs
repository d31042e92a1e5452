/*
 * Declares the asynchronous operations on notification messages: storing a MessageData, reading
 * one back, listing a user's NotificationData by agency or by tool and agency, marking them read,
 * deleting, and asking whether any is unread. User-targeted methods take an optional identifiant
 * that defaults to null, and AddOrUpdate takes an optional ClaimsPrincipal instead.
 */
using System.Security.Claims;
using Dravotra.Notifications.Models.Dto;
using Dravotra.Utilisateurs.Models.Entities;

namespace Dravotra.Notifications.Abstractions.IServices;

public interface INotificationService
{
    Task AddOrUpdate(MessageData notification, ClaimsPrincipal? claimsPrincipal = null);
    Task DeleteNotif(string idNotification, string? identifiant = null);
    Task<MessageData?> GetNotif(string idNotification);
    Task<IEnumerable<NotificationData>> GetToolNotif(EDravotraTool tool, string idAgence, string? identifiant = null);
    Task<IEnumerable<NotificationData>> GetUserNotif(string idAgence, string? identifiant = null);
    Task SetAllToRead(EDravotraTool tool, string? identifiant = null);
    Task SetUserAllToRead(string? identifiant = null);
    Task SetToRead(string idNotification, string? identifiant = null);
    Task<bool> HasNewNotif(string? identifiant = null);
}
