// Stand-in for the Hydra HTTP helpers, which no registry serves: request bodies.
using System.Net.Http.Json;

namespace Hydra.Http.Body;

public interface IBody
{
    HttpContent ToContent();
}

/// <summary>
/// Sends Data as JSON.
/// </summary>
public class JsonBody : IBody
{
    public object? Data { get; set; }

    public HttpContent ToContent() => JsonContent.Create(Data);
}
