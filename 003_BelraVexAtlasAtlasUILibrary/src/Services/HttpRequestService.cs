/*
 * Wraps a single GET on the supplied HttpClient. It returns true and the body only for status 200;
 * any other status or any exception gives (false, null).
 */
namespace BelraVex.Atlas.AtlasUILibrary.Services;

public class HttpRequestService
{
    private readonly HttpClient _httpClient;

    public HttpRequestService(HttpClient httpClient)
    {
        _httpClient = httpClient;
    }

    public async Task<(bool success, string data)> GetAsync(string url)
    {
        bool success = false;
        string data = null;
        try
        {
            var clientResult = await _httpClient.GetAsync(url);

            // Only exactly 200 counts as success, so other 2xx codes such as 204 are reported as
            // failure.
            if (clientResult.StatusCode.Equals(System.Net.HttpStatusCode.OK))
            {
                data = await clientResult.Content.ReadAsStringAsync();
                success = true;
            }
        }
        catch { }

        return (success, data);
    }
}
