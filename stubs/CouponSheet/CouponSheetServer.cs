// Stand-in for the web document that holds the coupon sheet: a small HTTP server on 127.0.0.1
// (a free port) that answers GET ...?sheet=NAME with the tab-separated file NAME.txt beside it.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Stubs
{
    public static class CouponSheetServer
    {
        static TcpListener s_Listener;

        /// <summary>Starts the server once; answers its address.</summary>
        public static string Start()
        {
            if (s_Listener == null)
            {
                s_Listener = new TcpListener(IPAddress.Loopback, 0);
                s_Listener.Start();
                new Thread(Serve) { IsBackground = true }.Start();
            }
            return "http://127.0.0.1:" + ((IPEndPoint)s_Listener.LocalEndpoint).Port + "/sheet";
        }

        static void Serve()
        {
            while (true)
            {
                using (TcpClient client = s_Listener.AcceptTcpClient())
                using (NetworkStream stream = client.GetStream())
                {
                    StreamReader reader = new StreamReader(stream, Encoding.ASCII);
                    string request = reader.ReadLine() ?? string.Empty;
                    while (!string.IsNullOrEmpty(reader.ReadLine())) { }
                    string[] parts = request.Split(' ');
                    string query = parts.Length > 1 && parts[1].Contains("?") ? parts[1].Substring(parts[1].IndexOf('?') + 1) : string.Empty;
                    string sheet = null;
                    foreach (string pair in query.Split('&'))
                        if (pair.StartsWith("sheet=")) sheet = Uri.UnescapeDataString(pair.Substring(6));
                    string file = sheet == null ? null : Path.Combine(AppContext.BaseDirectory, "CouponSheet", Path.GetFileName(sheet) + ".txt");
                    byte[] body = file != null && File.Exists(file) ? File.ReadAllBytes(file) : null;
                    string head = body != null ? "HTTP/1.0 200 OK" : "HTTP/1.0 404 Not Found";
                    body = body ?? Encoding.UTF8.GetBytes("no sheet " + sheet);
                    byte[] header = Encoding.ASCII.GetBytes(head + "\r\nContent-Type: text/plain; charset=utf-8\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
                    stream.Write(header, 0, header.Length);
                    stream.Write(body, 0, body.Length);
                }
            }
        }
    }
}
