/*
 * Checks that IniFileHelper reads a UTF-16 INI file, returns defaults for missing keys and
 * sections, and writes keys into their named section, adding the section when absent, so that
 * values survive a reopen. The file gets a unique temp name and is deleted in finally even when an
 * assertion fails.
 */
using System;
using System.IO;
using System.Text;
using HelperLib;
using Xunit;

namespace LorroRix.Tests
{
    public class IniFileTests
    {
        [Fact]
        public void IniReadsTheUtf16FileAndWritesKeysIntoTheirSection()
        {
            string path = Path.Combine(Path.GetTempPath(), "lorrorix-" + Guid.NewGuid().ToString("N") + ".ini");
            try
            {
                // As CLanguage writes it from the resources: UTF-16 with a byte-order mark.
                File.WriteAllText(path, "[language]\r\nlanNum=2\r\n[language0]\r\nstrLangLocal=简体中文\r\n[language1]\r\nstrLangLocal=English\r\n", Encoding.Unicode);
                IniFileHelper ini = new IniFileHelper(path);

                Assert.Equal(2, ini.IniReadInt("language", "lanNum", 0));
                Assert.Equal("简体中文", ini.IniReadValue("language0", "strLangLocal"));
                // A missing key reads as an empty string; for IniReadInt a missing section falls
                // back to the given default, here 7.
                Assert.Equal("", ini.IniReadValue("language0", "missing"));
                Assert.Equal(7, ini.IniReadInt("Setting", "Mask1", 7));

                // These writes cover a new key in an existing section, a key in a section not yet
                // in the file, and an overwrite of an existing value.
                ini.IniWriteInt("language", "lanUsing", 1);
                ini.IniWriteInt("Setting", "Mask1", 1);
                ini.IniWriteInt("language", "lanNum", 3);

                // A second instance rereads the file, so these checks see what reached disk.
                IniFileHelper again = new IniFileHelper(path);
                Assert.Equal(1, again.IniReadInt("language", "lanUsing", 0));
                Assert.Equal(1, again.IniReadInt("Setting", "Mask1", 0));
                Assert.Equal(3, again.IniReadInt("language", "lanNum", 0));
                // An untouched section must keep its value after the other writes rewrite the
                // file.
                Assert.Equal("English", again.IniReadValue("language1", "strLangLocal"));
                // lanUsing went into [language], before [language0].
                string text = File.ReadAllText(path, Encoding.Unicode);
                Assert.True(text.IndexOf("lanUsing=1") < text.IndexOf("[language0]"));
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
