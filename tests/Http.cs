using System.Net;
using System.Net.Http;
using System.Net.Sockets;

static class Http
{
    static readonly HttpClient client = new HttpClient();

    public static ushort FreePort()
    {
        TcpListener l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        ushort port = (ushort)((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    // Posts a form body (or sends a GET when body is null); answers the status and the text.
    public static (int, string) Send(ushort port, string path, string body)
    {
        HttpRequestMessage request = new HttpRequestMessage(body == null ? HttpMethod.Get : HttpMethod.Post, string.Format("http://127.0.0.1:{0}{1}", port, path));
        if (body != null)
            request.Content = new StringContent(body);
        HttpResponseMessage response = client.Send(request);
        return ((int)response.StatusCode, response.Content.ReadAsStringAsync().Result);
    }
}
