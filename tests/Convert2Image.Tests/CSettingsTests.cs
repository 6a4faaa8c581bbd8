/*
 * Checks the static settings store: its defaults when nothing is saved, a save-then-load round
 * trip through the registry, the fallback for an unknown aspect-ratio name, and which
 * alternative-image numbers yield a bitmap. The fields are static and outlive each test instance,
 * so the constructor's reload resets them.
 */
using System;
using Convert2Image;
using Microsoft.Win32;
using Xunit;

namespace Convert2Image.Tests
{
    public class CSettingsTests
    {
        public CSettingsTests()
        {
            // Each test starts from no saved settings, whatever an earlier run left; an earlier test's
            // dropped CRegHandler must close its key first, as closing races the delete under Mono.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            // The false argument makes the delete do nothing, instead of throwing, when the key is
            // already absent.
            Registry.CurrentUser.DeleteSubKeyTree("SOFTWARE\\MelveVo\\Convert2Image", false);
            CSettings.LoadSettings();
        }

        [Fact]
        public void LoadSettings_WithNoSavedKey_GivesDefaults()
        {
            Assert.Equal(-1, CSettings.m_nMode);
            Assert.Equal(enAspectRatio.ar_NotDefined, CSettings.m_eARatio);
            Assert.True(CSettings.m_bSaveFilename);
            Assert.True(CSettings.m_bUseImageAR);
            Assert.False(CSettings.m_bUseAltenativeImage);
        }

        [Fact]
        public void SaveAtRegistry_ValuesComeBackFromLoadFromRegistry()
        {
            CSettings.m_nMode = 2;
            CSettings.m_eARatio = enAspectRatio.ar_4zu3;
            CSettings.m_bSaveFilename = false;
            CSettings.m_bUseImageAR = false;
            CSettings.m_bUseAltenativeImage = true;
            CSettings.SaveAtRegistry();

            // Setting every field away from the saved values first means the asserts can pass only
            // if the load restored them.
            CSettings.m_nMode = 0;
            CSettings.m_eARatio = enAspectRatio.ar_NotDefined;
            CSettings.m_bSaveFilename = true;
            CSettings.m_bUseImageAR = true;
            CSettings.m_bUseAltenativeImage = false;
            CSettings.LoadFromRegistry();

            Assert.Equal(2, CSettings.m_nMode);
            Assert.Equal(enAspectRatio.ar_4zu3, CSettings.m_eARatio);
            Assert.False(CSettings.m_bSaveFilename);
            Assert.False(CSettings.m_bUseImageAR);
            Assert.True(CSettings.m_bUseAltenativeImage);
        }

        [Fact]
        public void LoadFromRegistry_UnknownAspectRatio_LoadsAsNotDefined()
        {
            // Writes a name that matches no enAspectRatio member under the key the settings use.
            new CRegHandler("SOFTWARE\\MelveVo\\Convert2Image").SaveRegValue("AspectRatio", "ar_21zu9");
            // Starting from a defined ratio shows that ar_NotDefined came from the load.
            CSettings.m_eARatio = enAspectRatio.ar_1zu1;

            CSettings.LoadFromRegistry();

            Assert.Equal(enAspectRatio.ar_NotDefined, CSettings.m_eARatio);
        }

        [Fact]
        public void GetAlternativeImage_GivesBitmapForOneToSixAndNullOutside()
        {
            for (int i = 1; i <= 6; i++)
            {
                CSettings.m_nAltenativeImage = i;
                Assert.NotNull(CSettings.GetAlternativeImage());
            }

            // 7 is just past the range that yields images.
            CSettings.m_nAltenativeImage = 7;
            Assert.Null(CSettings.GetAlternativeImage());
        }
    }
}
