/*
 * Runs an HTTP listener that reads a form-encoded request body and, when its passcode matches,
 * either raises an event for a numbered trigger or returns the labels as URL-encoded fields.
 * Enable checks the licence once per instance and then starts the server on ServerPort; if the
 * check fails, a one-hour trial timer later stops the server and blocks every later start.
 * SetLabel fills the label array that the /update path reads, up to Count entries. Requests with
 * no body, a wrong passcode, a bad trigger number or an unknown path get a bare status code.
 */
using System;
using System.Text;
using Crestron.SimplSharp;
using Crestron.SimplSharp.Cryptography;
using Crestron.SimplSharp.Net;
using Crestron.SimplSharp.Net.Http;           

namespace Zenvatix.SimplSharp.ConnectIQ
{
    public delegate void TriggerEventHandler(object sender, TriggerEventArgs args);

    public class TriggerEventArgs : EventArgs
    {
        public ushort Index;
    }

    public class ConnectIQ
    {
        HttpServer server;
        string[] labels;
        /// <summary>
        /// Set by the first Enable, so the licence check and the trial timer happen once per
        /// instance.
        /// </summary>
        bool licenceChecked;
        /// <summary>
        /// Cleared only when the trial expires; after that, Enable logs an error instead of
        /// listening.
        /// </summary>
        bool listenerAllowed = true;
        CTimer trialTimer;

        ushort m_sServerPort;
        ushort m_sCount;
        string m_sPasscode;
        string m_sLicence;

        public event TriggerEventHandler OnTrigger;

        public ConnectIQ()
        {
            server = null;
            // Fixed at 15 slots; SetLabel takes 1-based indices, so 1 to 15 map to slots 0 to 14.
            labels = new string[15];
        }

        public void Enable()
        {
            // Stops any running listener first, so a repeated Enable restarts it with the current
            // port.
            Disable();

            if (!licenceChecked)
            {
                // validate licence key
                if (!LicenceVerifier.IsLicenceValid("ConnectIQ", "Forerunner235", this.LicenceKey))
                {
                    ErrorLog.Warn("ConnectIQ: Falling back to trial mode");
                    // One-shot callback after 3,600,000 ms; the listener still starts now because
                    // listenerAllowed stays true until then.
                    trialTimer = new CTimer(OnTrialExpired, 60 * 60 * 1000);
                }

                licenceChecked = true;
            }

            if (listenerAllowed)
            {
                server = new HttpServer(HandleRequest);
                server.Port = this.ServerPort;
                server.ServerName = "0.0.0.0";
                server.Active = true;
            }
            else
                ErrorLog.Error("ConnectIQ: Cannot start listener - not licenced");
        }

        public void Disable()
        {
            if (server != null)
            {
                server.Active = false;
                server = null;
            }
        }

        public ushort ServerPort
        {
            get
            {
                return m_sServerPort;
            }

            set
            {
                m_sServerPort = value;
            }
        }

        public ushort Count
        {
            get
            {
                return m_sCount;
            }

            set
            {
                m_sCount = value;
            }
        }

        public string Passcode
        {
            get
            {
                return m_sPasscode;
            }

            set
            {
                m_sPasscode = value;
            }
        }

        public string LicenceKey
        {
            get
            {
                return m_sLicence;
            }

            set
            {
                m_sLicence = value;
            }
        }

        /// <summary>
        /// Timer callback that stops the server and bars restarts, so later Enable calls only log
        /// an error.
        /// </summary>
        void OnTrialExpired(object args)
        {
            ErrorLog.Warn("ConnectIQ: Trial mode has expired - disabling listener");

            Disable();

            listenerAllowed = false;
            trialTimer = null;
        }

        public void SetLabel(ushort idx, SimplSharpString label)
        {
            // Converts the 1-based index to 0-based; e.g. idx 1 writes labels[0].
            labels[--idx] = label.ToString();
        }

        void HandleRequest(object sender, OnHttpRequestArgs args)
        {
            // The passcode and trigger are read from the body, not the URL, so a request without a
            // body gets 418.
            if (args.Request.HasContentLength)
            {
                // GetQueryValue returns "0" when the field is absent, so a missing passcode is
                // compared as "0".
                string passcode = this.GetQueryValue(args.Request.ContentString, "Passcode");

                if (passcode == this.Passcode)
                {
                    switch (args.Request.Header.RequestPath)
                    {
                        case "/trigger":
                            ushort index;
                            // A non-numeric value, or one above 65535, gets 400 and raises no
                            // event.
                            if (!UInt16.TryParse(this.GetQueryValue(args.Request.ContentString, "Trigger"), out index))
                            {
                                args.Response.ContentSource = ContentSource.NoContent;
                                args.Response.Code = 400;
                                break;
                            }

                            // fire event
                            if (OnTrigger != null)
                            {
                                TriggerEventArgs e = new TriggerEventArgs();
                                e.Index = index;

                                // Handlers run before the response is filled in.
                                OnTrigger(this, e);
                            }

                            args.Response.ContentSource = ContentSource.ContentString;
                            // Echoes the parsed number; e.g. body Trigger=07 gives Trigger=7.
                            args.Response.ContentString = string.Format("Trigger={0}", index);

                            args.Response.Header.SetHeaderValue("Content-Type", "application/x-www-form-urlencoded");
                            args.Response.Code = 200;
                            break;

                        case "/update":
                            // '+' is replaced with %20, so "Lounge On" goes out as Lounge%20On;
                            // Label1 is written even when Count is 0.
                            StringBuilder sb = new StringBuilder(string.Format("Label1={0}", HttpUtility.UrlEncode(labels[0]).Replace("+", "%20")));

                            // Labels are numbered from 1, so labels[i] goes out as Label{i+1};
                            // with Count 3 the body is Label1=..&Label2=..&Label3=..
                            for (int i = 1; i < this.Count; i++)
                                sb.AppendFormat("&Label{0}={1}", i + 1, HttpUtility.UrlEncode(labels[i]).Replace("+", "%20"));

                            args.Response.ContentSource = ContentSource.ContentString;
                            args.Response.ContentString = sb.ToString();

                            args.Response.Header.SetHeaderValue("Content-Type", "application/x-www-form-urlencoded");
                            args.Response.Code = 200;
                            break;

                        default:
                            args.Response.ContentSource = ContentSource.NoContent;
                            args.Response.Code = 404;
                            break;
                    }
                }
                else
                {
                    args.Response.ContentSource = ContentSource.NoContent;
                    args.Response.Code = 401;
                }
            }
            else
            {
                args.Response.ContentSource = ContentSource.NoContent;
                args.Response.Code = 418;
            }
        }


        /// <summary>
        /// Returns the URL-decoded text from just after "k=" up to the next '&amp;' or the end;
        /// e.g. for "Passcode=ab%20c&amp;Trigger=3" and k "Passcode" it returns "ab c".
        /// </summary>
        string GetQueryValue(string s, string k)
        {
            int iStart = s.IndexOf(k + "=");
            if (iStart < 0)
                return "0";
            else
                iStart += 1 + k.Length;

            int iEnd = s.IndexOf('&', iStart);
            if (iEnd < 0)
                return HttpUtility.UrlDecode(s.Substring(iStart));
            else
                return HttpUtility.UrlDecode(s.Substring(iStart, iEnd - iStart));
        }
    }
}
