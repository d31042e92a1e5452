// Stand-in for the Hydra HTTP helpers, which no registry serves: URL building.
namespace Hydra.Uri.Extents;

public static class UriExtent
{
    /// <summary>
    /// Appends each segment after one '/'.
    /// </summary>
    public static System.Uri Combine(this System.Uri uri, params string[] segments)
    {
        return new System.Uri(segments.Aggregate(uri.AbsoluteUri.TrimEnd('/'), (url, segment) => url + "/" + segment.Trim('/')));
    }
}
