using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using TelbeRen;
using Xunit;

namespace Convert2Image.Tests
{
    public class CUpdaterTests
    {
        private String m_strQuery;
        private Boolean m_bAnswered;

        // Asks through CUpdater, with a listener answering p_strRows in the update server's place;
        // with no rows given, no server answers at all.
        private CUpdater Ask(String p_strRows)
        {
            TcpListener tlFree = new TcpListener(IPAddress.Loopback, 0);
            tlFree.Start();
            int nPort = ((IPEndPoint)tlFree.LocalEndpoint).Port;
            tlFree.Stop();
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + nPort);

            CUpdater upUpdater = new CUpdater("Convert2Image", "1.0.0.0");
            if (p_strRows == null)
            {
                m_bAnswered = upUpdater.SendAndGet("Version=1.0.0.0");
                return upUpdater;
            }

            using (HttpListener hlServer = new HttpListener())
            {
                hlServer.Prefixes.Add("http://*:" + nPort + "/");
                hlServer.Start();
                Task tServe = Task.Run(() =>
                {
                    HttpListenerContext ctx = hlServer.GetContext();
                    m_strQuery = ctx.Request.Url.Query;
                    byte[] baBody = Encoding.UTF8.GetBytes("<Updates>" + p_strRows + "</Updates>");
                    ctx.Response.OutputStream.Write(baBody, 0, baBody.Length);
                    ctx.Response.Close();
                });
                m_bAnswered = upUpdater.SendAndGet("Version=1.0.0.0");
                tServe.Wait(10000);
            }
            return upUpdater;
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
            Ask("");
            Assert.False(m_bAnswered);

            Ask(null);
            Assert.False(m_bAnswered);
        }
    }
}
