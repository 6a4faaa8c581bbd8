/*
 * Asks an update server about a project and keeps the answer as a flat list of strings. SendAndGet
 * must succeed before the other methods are used, since they index that list directly. IsUpToDate
 * compares the first entry with the current version. IsDownload checks that entry for the word
 * "Download" with a second entry present. StartDownload opens that second entry, and
 * OutputVersionChange shows entries 0 and 1 to the user.
 */
using System;
using System.Net;
using System.Xml;
using System.Data;
using System.IO;
using System.Collections;
using System.Windows.Forms;
using System.Diagnostics;




namespace TelbeRen
{
    public class CUpdater
    {

        private String m_strProjectId;
        private String m_strCurVersion;
        private Boolean m_bDebugResponse;

        /// <summary>
        /// Filled by SendAndGet with the cells of the response's first table.
        /// </summary>
        public ArrayList m_straResponse;

        public CUpdater(String p_strProjectId, String p_strCurVersion, Boolean p_bDebugResponse = false)
        {
            m_straResponse = new ArrayList();

            m_strProjectId = p_strProjectId;
            m_strCurVersion = p_strCurVersion;
            m_bDebugResponse = p_bDebugResponse;

   
        }



        public Boolean SendAndGet(String p_strAdditional)
        {

            try
            {


                // The extra text is appended as-is after '&', so callers pass it already in
                // query-string form.
                WebRequest request = WebRequest.Create("https://projects.melvevo.example/GetUpdates.php?ProjectId=" + m_strProjectId + "&" + p_strAdditional);


                using HttpWebResponse resp = (HttpWebResponse)request.GetResponse();

                using StreamReader stream = new StreamReader(resp.GetResponseStream());

                XmlReaderSettings xmlSettings = new XmlReaderSettings();
                // DTDs are refused and no resolver is set, so the XML cannot pull in external
                // entities.
                xmlSettings.DtdProcessing = DtdProcessing.Prohibit;
                xmlSettings.XmlResolver = null;

                DataSet dsResponse = new DataSet();
                dsResponse.ReadXml(XmlReader.Create(stream, xmlSettings));

                int i;
                int j;

                int nCol = dsResponse.Tables[0].Columns.Count;
                int nRow = dsResponse.Tables[0].Rows.Count;
                String strTemp;


                // Cleared only after the reply has been read and parsed; if an earlier step
                // throws, the previous entries remain.
                m_straResponse.Clear();


                // Cells are flattened row by row: a 2 by 2 table gives r0c0, r0c1, r1c0, r1c1.
                for (j = 0; j < nRow; j++)
                {
                    for (i = 0; i < nCol; i++)
                    {
                        strTemp = dsResponse.Tables[0].Rows[j].ItemArray[i].ToString();

                        if (m_bDebugResponse) {
                            MessageBox.Show(strTemp, "Response " + i.ToString() + ", " + j.ToString());
                        }

                        m_straResponse.Add(strTemp);

                    }
                }

                if (m_straResponse.Count == 0)
                {
                    return false;
                }
            }

            catch (Exception)
            {
                // Any failure, including a reply with no tables, is reported as false rather than
                // thrown.
                return false;
            }

            return true;

        }


        public bool IsUpToDate()
        {

            if (m_strCurVersion == m_straResponse[0].ToString())
            {
                return true;
            }

            return false;

        }

        public bool IsDownload()
        {

            if ((m_straResponse.Count >= 2) && ("Download" == m_straResponse[0].ToString()))
            {
                return true;
            }

            return false;

        }

        public void StartDownload()
        {
            String strDownload = m_straResponse[1].ToString();
            Uri uriDownload;

            // Only absolute http or https links are opened; anything else is silently ignored.
            if (Uri.TryCreate(strDownload, UriKind.Absolute, out uriDownload)
                && (uriDownload.Scheme == Uri.UriSchemeHttp || uriDownload.Scheme == Uri.UriSchemeHttps))
            {
                Process.Start(strDownload);
            }
        }

        public void OutputVersionChange()
        {
            MessageBox.Show(  "Your Version: " + m_strCurVersion + "\nCurrent Version: " + m_straResponse[0].ToString() + "\nfrom: " + m_straResponse[1].ToString() , "An Updated Version is available");
        }

    }
}
