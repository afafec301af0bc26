// Stand-in for the control processor's SIMPL# SDK (namespace Crestron.SimplSharp.Net.Http): a real
// HTTP server on System.Net.HttpListener that hands each request to its callback.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace Crestron.SimplSharp.Net.Http
{
    public enum ContentSource { NoContent, ContentString }

    public class HttpHeader
    {
        public string RequestPath;
        public readonly Dictionary<string, string> Values = new Dictionary<string, string>();

        public void SetHeaderValue(string name, string value)
        {
            Values[name] = value;
        }
    }

    public class HttpServerRequest
    {
        public bool HasContentLength;
        public string ContentString;
        public HttpHeader Header = new HttpHeader();
    }

    public class HttpServerResponse
    {
        public int Code = 200;
        public ContentSource ContentSource;
        public string ContentString;
        public HttpHeader Header = new HttpHeader();
    }

    public class OnHttpRequestArgs : EventArgs
    {
        public HttpServerRequest Request = new HttpServerRequest();
        public HttpServerResponse Response = new HttpServerResponse();
    }

    public class HttpServer
    {
        readonly Action<object, OnHttpRequestArgs> callback;
        HttpListener listener;

        public int Port;
        public string ServerName;

        public HttpServer(Action<object, OnHttpRequestArgs> callback)
        {
            this.callback = callback;
        }

        public bool Active
        {
            get { return listener != null; }
            set
            {
                if (value == Active)
                    return;

                if (value)
                {
                    // "0.0.0.0" asks for every address of the machine
                    listener = new HttpListener();
                    listener.Prefixes.Add(string.Format("http://{0}:{1}/", ServerName == "0.0.0.0" ? "+" : ServerName, Port));
                    listener.Start();
                    Listen(listener);
                }
                else
                {
                    listener.Close();
                    listener = null;
                }
            }
        }

        async void Listen(HttpListener l)
        {
            while (true)
            {
                HttpListenerContext context;
                try { context = await l.GetContextAsync(); }
                catch (Exception) { return; } // stopped

                Serve(context);
            }
        }

        void Serve(HttpListenerContext context)
        {
            OnHttpRequestArgs args = new OnHttpRequestArgs();
            args.Request.HasContentLength = context.Request.HasEntityBody;
            args.Request.ContentString = new StreamReader(context.Request.InputStream, context.Request.ContentEncoding).ReadToEnd();
            args.Request.Header.RequestPath = context.Request.Url.AbsolutePath;

            try
            {
                callback(this, args);
            }
            catch (Exception e)
            {
                ErrorLog.Error("HttpServer: {0} failed: {1}", args.Request.Header.RequestPath, e.Message);
                args.Response = new HttpServerResponse();
                args.Response.Code = 500;
            }

            HttpListenerResponse response = context.Response;
            response.StatusCode = args.Response.Code;
            foreach (KeyValuePair<string, string> header in args.Response.Header.Values)
                response.Headers[header.Key] = header.Value;

            byte[] body = Encoding.UTF8.GetBytes(args.Response.ContentSource == ContentSource.ContentString ? args.Response.ContentString : "");
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
            response.Close();
        }
    }
}
