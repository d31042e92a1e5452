/*
 * Two values tag which tool a message or notification belongs to.
 */
namespace Dravotra.Utilisateurs.Models.Entities;

public enum EDravotraTool
{
    Notifications,
    Utilisateurs
}
