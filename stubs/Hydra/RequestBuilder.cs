// Stand-in for the Hydra HTTP helpers, which no registry serves: the request builder.
using Hydra.Http.Body;

namespace Hydra.Http;

public class RequestBuilder
{
    private System.Uri? _url;
    private HttpMethod _method = HttpMethod.Get;
    private IBody? _body;
    private IDictionary<string, string> _headers = new Dictionary<string, string>();
    private IDictionary<string, object?> _urlParameters = new Dictionary<string, object?>();

    public static RequestBuilder Create() => new();

    public RequestBuilder SetUrl(System.Uri url)
    {
        _url = url;
        return this;
    }

    public RequestBuilder SetMethod(HttpMethod method)
    {
        _method = method;
        return this;
    }

    public RequestBuilder SetBody(IBody body)
    {
        _body = body;
        return this;
    }

    public RequestBuilder SetHeaders(IDictionary<string, string> headers)
    {
        _headers = headers;
        return this;
    }

    public RequestBuilder SetUrlParameters(IDictionary<string, object?> parameters)
    {
        _urlParameters = parameters;
        return this;
    }

    /// <summary>
    /// The URL parameters become an escaped query string, each value by ToString.
    /// </summary>
    public Task<HttpRequestMessage> Build()
    {
        var query = string.Join("&", _urlParameters.Select(parameter =>
            System.Uri.EscapeDataString(parameter.Key) + "=" + System.Uri.EscapeDataString(parameter.Value?.ToString() ?? "")));
        var url = query == "" ? _url : new System.Uri(_url!.AbsoluteUri + "?" + query);
        var request = new HttpRequestMessage(_method, url) { Content = _body?.ToContent() };
        foreach (var header in _headers)
            request.Headers.Add(header.Key, header.Value);
        return Task.FromResult(request);
    }
}
