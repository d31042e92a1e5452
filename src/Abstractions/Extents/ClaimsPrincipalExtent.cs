using System.Security.Claims;

namespace Dravotra.Abstractions.Extents;

public static class ClaimsPrincipalExtent
{
    /// <summary>
    /// The headers that name the principal to the server.
    /// </summary>
    public static Dictionary<string, string> GenerateHeaders(this ClaimsPrincipal claimsPrincipal)
    {
        return new Dictionary<string, string> { ["Identifiant"] = claimsPrincipal.Identity?.Name ?? "" };
    }
}
