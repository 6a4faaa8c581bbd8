/*
 * Drives CUpdater against a loopback listener, set as the default web proxy, that plays the update
 * server. Ask starts the listener and serves one request on a background task while SendAndGet
 * runs. It stores the query received and SendAndGet's result in fields that each test reads right
 * after. The tests cover matching and newer versions, a download entry, an empty list, no
 * listener, and an answer given only over plain HTTP.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using TelbeRen;
using Xunit;

namespace Convert2Image.Tests
{
    public class CUpdaterTests
    {
        /// <summary>
        /// Query of the last request served; it stays unchanged if the proxy returns before
        /// answering.
        /// </summary>
        private String m_strQuery;
        private Boolean m_bAnswered;

        // Asks through CUpdater, with a proxy answering p_strRows in the update server's place: over
        // its tunnel with TLS, as the update server's certificate (update_server.pfx, the stand-in's),
        // or, with p_bPlain, in plain HTTP only, as anyone on the way could; with no rows given, no
        // proxy answers at all.
        private CUpdater Ask(String p_strRows, Boolean p_bPlain = false)
        {
            TcpListener tlProxy = new TcpListener(IPAddress.Loopback, 0);
            tlProxy.Start();
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)tlProxy.LocalEndpoint).Port);
            X509Certificate2 x509Server = new X509Certificate2("update_server.pfx", "");
            // Passes a valid certificate, or one whose only error is its chain when its hash
            // equals the loaded certificate's hash.
            ServicePointManager.ServerCertificateValidationCallback = (o, c, ch, e) => e == SslPolicyErrors.None
                || (e == SslPolicyErrors.RemoteCertificateChainErrors && c.GetCertHashString() == x509Server.GetCertHashString());
            // Stopping the listener now refuses the updater's connection, and the blocked accept
            // then throws inside the task.
            if (p_strRows == null)
            {
                tlProxy.Stop();
            }

            CUpdater upUpdater = new CUpdater("Convert2Image", "1.0.0.0");
            Task tServe = Task.Run(() =>
            {
                using (TcpClient tcClient = tlProxy.AcceptTcpClient())
                {
                    Stream sStream = tcClient.GetStream();
                    String strRequest = ReadHead(sStream);
                    // Serves only the expected kind of request: a tunnel request in TLS mode, a
                    // plain request otherwise. A mismatch closes the socket unanswered.
                    if (strRequest.StartsWith("CONNECT ") == p_bPlain)
                    {
                        return;
                    }
                    if (!p_bPlain)
                    {
                        // Confirming the tunnel and taking the server side of TLS lets the proxy
                        // read the request sent inside it.
                        Write(sStream, "HTTP/1.1 200 OK\r\n\r\n");
                        SslStream ssTunnel = new SslStream(sStream);
                        ssTunnel.AuthenticateAsServer(x509Server);
                        sStream = ssTunnel;
                        strRequest = ReadHead(sStream);
                    }
                    // Resolving against a base URI gives the query whether the target is an
                    // absolute proxy-form URI or a path inside a tunnel.
                    m_strQuery = new Uri(new Uri("https://projects.melvevo.example/"), strRequest.Split(' ')[1]).Query;
                    String strBody = "<Updates>" + p_strRows + "</Updates>";
                    Write(sStream, "HTTP/1.1 200 OK\r\nContent-Length: " + Encoding.UTF8.GetByteCount(strBody) + "\r\n\r\n" + strBody);
                }
            });
            m_bAnswered = upUpdater.SendAndGet("Version=1.0.0.0");
            tlProxy.Stop();
            // ContinueWith observes a failed task's exception instead of rethrowing it, and the
            // wait is capped at ten seconds.
            tServe.ContinueWith(t => t.Exception).Wait(10000);
            return upUpdater;
        }

        // Reads a request's head and gives its first line.
        private static String ReadHead(Stream p_sStream)
        {
            StringBuilder sbHead = new StringBuilder();
            int nByte;
            // Reads byte by byte, so nothing past the blank line that ends the head is read.
            while (!sbHead.ToString().EndsWith("\r\n\r\n") && (nByte = p_sStream.ReadByte()) >= 0)
            {
                sbHead.Append((char)nByte);
            }
            return sbHead.ToString().Split('\r')[0];
        }

        private static void Write(Stream p_sStream, String p_strText)
        {
            byte[] baText = Encoding.UTF8.GetBytes(p_strText);
            p_sStream.Write(baText, 0, baText.Length);
        }

        [Fact]
        public void SendAndGet_SameVersion_IsUpToDate()
        {
            CUpdater upUpdater = Ask("<Update><Version>1.0.0.0</Version><Link>http://a.example/</Link></Update>");

            Assert.True(m_bAnswered);
            Assert.Equal("?ProjectId=Convert2Image&Version=1.0.0.0", m_strQuery);
            Assert.True(upUpdater.IsUpToDate());
        }

        [Fact]
        public void SendAndGet_NewerVersionOrDownload_IsNotUpToDate()
        {
            CUpdater upNewer = Ask("<Update><Version>1.1.0.0</Version><Link>http://a.example/</Link></Update>");
            Assert.True(m_bAnswered);
            Assert.False(upNewer.IsUpToDate());
            Assert.False(upNewer.IsDownload());

            CUpdater upDownload = Ask("<Update><Version>Download</Version><Link>http://a.example/setup.exe</Link></Update>");
            Assert.False(upDownload.IsUpToDate());
            Assert.True(upDownload.IsDownload());
        }

        [Fact]
        public void SendAndGet_NoRowsOrNoServer_GivesFalse()
        {
            // An answered but empty list gives false, as does having no listener below.
            Ask("");
            Assert.False(m_bAnswered);

            Ask(null);
            Assert.False(m_bAnswered);
        }

        [Fact]
        public void SendAndGet_UpdateInPlainHttp_GivesFalse()
        {
            Ask("<Update><Version>Download</Version><Link>http://a.example/setup.exe</Link></Update>", true);

            Assert.False(m_bAnswered);
        }
    }
}
