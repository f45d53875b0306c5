// Stand-in for the level server's form parsing: reads the query and what Unity's WWWForm posts (url-encoded, or multipart with the boundary its Content-Type names).
using System.Net;
using System.Text;

namespace LevelServer;

public sealed class Form
{
    public readonly Dictionary<string, string> Fields = new Dictionary<string, string>();
    public readonly Dictionary<string, byte[]> Parts = new Dictionary<string, byte[]>();

    public string Get(string name) => Fields.TryGetValue(name, out var v) ? v : null;

    public static Form Read(string contentType, byte[] body, string query)
    {
        var form = new Form();
        if (!string.IsNullOrEmpty(query))
            form.ReadUrlEncoded(query.TrimStart('?'));
        contentType ??= string.Empty;
        string boundary = BoundaryOf(contentType);
        if (boundary != null)
            form.ReadMultipart(body, boundary);
        else if (body.Length > 0)
            form.ReadUrlEncoded(Encoding.UTF8.GetString(body));
        return form;
    }

    static string BoundaryOf(string contentType)
    {
        foreach (var param in contentType.Split(';'))
        {
            var p = param.Trim();
            if (p.StartsWith("boundary=", StringComparison.OrdinalIgnoreCase))
                return p.Substring(9).Trim('"');
        }
        return null;
    }

    void ReadUrlEncoded(string text)
    {
        foreach (var pair in text.Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            int eq = pair.IndexOf('=');
            Fields[WebUtility.UrlDecode(pair.Substring(0, eq))] = WebUtility.UrlDecode(pair.Substring(eq + 1));
        }
    }

    void ReadMultipart(byte[] body, string boundary)
    {
        byte[] delimiter = Encoding.ASCII.GetBytes("--" + boundary);
        byte[] headerEnd = Encoding.ASCII.GetBytes("\r\n\r\n");
        var span = new ReadOnlySpan<byte>(body);
        int pos = span.IndexOf(delimiter);
        while (pos >= 0)
        {
            int start = pos + delimiter.Length;
            if (start + 2 <= body.Length && body[start] == '-' && body[start + 1] == '-')
                break; // closing delimiter
            int next = span.Slice(start).IndexOf(delimiter);
            if (next < 0)
                break;
            next += start;
            // The part sits between the CRLF after this delimiter and the CRLF before the next one.
            var part = span.Slice(start + 2, next - start - 4);
            int h = part.IndexOf(headerEnd);
            string name = HeaderParam(Encoding.UTF8.GetString(part.Slice(0, h)), "name");
            Parts[name] = part.Slice(h + 4).ToArray();
            Fields[name] = Encoding.UTF8.GetString(Parts[name]);
            pos = next;
        }
    }

    static string HeaderParam(string headers, string param)
    {
        foreach (var line in headers.Split("\r\n"))
        {
            if (!line.StartsWith("Content-Disposition", StringComparison.OrdinalIgnoreCase))
                continue;
            foreach (var piece in line.Split(';'))
            {
                var p = piece.Trim();
                if (p.StartsWith(param + "=", StringComparison.OrdinalIgnoreCase))
                    return p.Substring(param.Length + 1).Trim('"');
            }
        }
        return null;
    }
}
