/*
 * Holds the application settings as static fields and keeps part of them in the current user's
 * registry through one CRegHandler. LoadSettings must run first, because it creates the handler
 * that LoadFromRegistry and SaveAtRegistry use. It then reads the stored values and resets the
 * fields that are never saved. SaveAtRegistry writes five values back, and GetAlternativeImage
 * turns the selected alternative-image number into a new bitmap.
 */
using System;
using System.Drawing;

namespace Convert2Image
{
    public static class CSettings
    {
        static CRegHandler m_rhRegHandler;

        public static string m_strPassword;
        public static enAspectRatio m_eARatio;
        public static int m_nMode;
        public static string m_strInlineImage;
        public static Boolean m_bSaveFilename;
        public static Boolean m_bUseImageAR;
        public static Boolean m_bUseAltenativeImage;
        public static Boolean m_bConvertToImageInstead;
        public static int m_nAltenativeImage;

        public static void LoadSettings()
        {
            m_rhRegHandler = new CRegHandler("SOFTWARE\\MelveVo\\Convert2Image");

            LoadFromRegistry();

            // The password, inline image, convert-instead flag and alternative image are not
            // stored, so every call resets them after the load.
            m_strPassword = "";
            m_strInlineImage = "";
            m_bConvertToImageInstead = false;
            m_nAltenativeImage = -1;
        }


        public static void SaveAtRegistry()
        {
            // The aspect ratio is stored by its enum name, for example "ar_4zu3", which the switch
            // in LoadFromRegistry maps back to the same member.
            m_rhRegHandler.SaveRegValue("AspectRatio", m_eARatio.ToString());
            m_rhRegHandler.SaveRegValue("Mode", m_nMode);
            m_rhRegHandler.SaveRegValue("SaveFilename", m_bSaveFilename);
            m_rhRegHandler.SaveRegValue("UseImageAR", m_bUseImageAR);
            m_rhRegHandler.SaveRegValue("UseAltenativeImage", m_bUseAltenativeImage);
        }

        public static Bitmap GetAlternativeImage()
        {
            // Numbers 1 to 6 select a resource image. The -1 that LoadSettings sets, or any other
            // number, gives null. Each call builds a new Bitmap.
            switch (m_nAltenativeImage)
            {
                case 1: return new Bitmap(Properties.Resources.app);
                case 2: return new Bitmap(Properties.Resources.audio);
                case 3: return new Bitmap(Properties.Resources.video);
                case 4: return new Bitmap(Properties.Resources.doc);
                case 5: return new Bitmap(Properties.Resources.zip);
                case 6: return new Bitmap(Properties.Resources.image);
            }

            return null;
        }

        public static void LoadFromRegistry()
        {
            m_nMode = m_rhRegHandler.GetRegInt("Mode", -1);
            String strAR = m_rhRegHandler.GetRegString("AspectRatio", null); 
            m_bSaveFilename = m_rhRegHandler.GetRegBool("SaveFilename",true);
            m_bUseImageAR = m_rhRegHandler.GetRegBool("UseImageAR", true);
            m_bUseAltenativeImage = m_rhRegHandler.GetRegBool("UseAltenativeImage", false);

            switch (strAR)
            {
                case "ar_16zu9": m_eARatio = enAspectRatio.ar_16zu9; break;
                case "ar_4zu3": m_eARatio = enAspectRatio.ar_4zu3; break;
                case "ar_1zu1": m_eARatio = enAspectRatio.ar_1zu1; break;
                // A missing value (null), "ar_NotDefined" or any unknown name ends here.
                default: m_eARatio = enAspectRatio.ar_NotDefined ; break;

            }


        }
    }
}
