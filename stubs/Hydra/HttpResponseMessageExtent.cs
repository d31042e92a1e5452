// Stand-in for the Hydra HTTP helpers, which no registry serves: reading responses.
using System.Net.Http.Json;

namespace Hydra.Http.Extents;

public static class HttpResponseMessageExtent
{
    public static Task<T?> ReadJsonContent<T>(this HttpResponseMessage response) => response.Content.ReadFromJsonAsync<T>();

    public static Task<string> ReadContentAsString(this HttpResponseMessage response) => response.Content.ReadAsStringAsync();
}
