/*
 * Wraps one writable registry key under HKEY_CURRENT_USER, held open for the life of the object,
 * and reads and writes typed values in it. Strings are stored as REG_SZ. Ints and booleans both go
 * in as DWORDs, which is how GetRegInt and GetRegBool read them back. Each getter returns its
 * default when the value name is missing.
 */
using System;
using Microsoft.Win32;

namespace Convert2Image
{
    public class CRegHandler
    {
        private string m_strRegBasePath;
        private RegistryKey m_rkKey;

        public CRegHandler(string p_strPath)
        {
            m_strRegBasePath = p_strPath;
            // If the key does not exist yet, it is created, the handle returned by CreateSubKey is
            // closed, and the key is reopened with write access.
            m_rkKey = Registry.CurrentUser.OpenSubKey(m_strRegBasePath, true);
            if (m_rkKey == null)
            {
                Registry.CurrentUser.CreateSubKey(p_strPath).Close();
                m_rkKey = Registry.CurrentUser.OpenSubKey(m_strRegBasePath, true);
            }

            

        }

        /// <summary>
        /// The key is closed only when the finalizer runs, so it stays open until the object is
        /// collected.
        /// </summary>
        ~CRegHandler ()
        {
            m_rkKey.Close();
        }

        public void SaveRegValue (string p_strKey, string p_strValue)
        {
            m_rkKey.SetValue(p_strKey, p_strValue, RegistryValueKind.String);
        }


        public void SaveRegValue(string p_strKey, int p_nValue)
        {
            m_rkKey.SetValue(p_strKey, p_nValue, RegistryValueKind.DWord);
        }

        public void SaveRegValue(string p_strKey, Boolean p_bValue)
        {
            m_rkKey.SetValue(p_strKey, p_bValue, RegistryValueKind.DWord);
        }

        public string GetRegString (string p_strKey, string p_strDefaultValue=null)
        {
            if (m_rkKey.GetValue(p_strKey) != null)
            {
                return (string)m_rkKey.GetValue(p_strKey);
            }

            return p_strDefaultValue;
        }

        public int GetRegInt(string p_strKey, int p_nDefaultValue=-1)
        {
            if (m_rkKey.GetValue(p_strKey) != null)
            {
                return (int)m_rkKey.GetValue(p_strKey);
            }

            return p_nDefaultValue;
        }

        public bool GetRegBool(string p_strKey, Boolean p_bDefaultValue=false)
        {
            if (m_rkKey.GetValue(p_strKey) != null)
            {
                // Only a stored 1 counts as true; any other number, such as 0 or 2, gives false.
                if ((int)m_rkKey.GetValue(p_strKey) == 1)
                {
                    return true;
                }

                return false;
            }

            return p_bDefaultValue;
        }
    }
}
