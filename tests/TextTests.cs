/*
 * Checks the order in which I18nRepository picks a language file and how it unescapes texts. It
 * also checks that the shipped message texts accept their format arguments and how IniFile parses
 * sections, keys and comments.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using DsMonitor.Model;
using Xunit;

namespace DsMonitor.Tests
{
    /// <summary>
    /// The language files in Res beside the exe, and the file format they are read with.
    /// </summary>
    public class TextTests
    {
        [Fact]
        public void LanguageFileIsTheCulturesThenTheLanguagesThenTheNeutralOne()
        {
            string culture = Path.Combine(ApplicationModule.ResDirectory, "i18n_DsMonitor.fr-CA.txt");
            string language = Path.Combine(ApplicationModule.ResDirectory, "i18n_DsMonitor.fr.txt");
            // The two characters backslash and n written into the file come back from Get as a
            // newline, and a default value is unescaped the same way.
            File.WriteAllText(culture, "[MessageBox]\nTitle=culture\nLines=one\\ntwo\n");
            File.WriteAllText(language, "[MessageBox]\nTitle=language\n");
            try
            {
                Assert.True(I18nRepository.Load(new CultureInfo("fr-CA")));
                Assert.Equal("culture", I18nRepository.Get("MessageBox", "Title"));
                Assert.Equal("one\ntwo", I18nRepository.Get("MessageBox", "Lines", "default"));
                Assert.Equal("de\nfault", I18nRepository.Get("MessageBox", "Missing", "de\\nfault"));

                File.Delete(culture);
                // Without the fr-CA file, Load falls back to the fr file.
                Assert.True(I18nRepository.Load(new CultureInfo("fr-CA")));
                Assert.Equal("language", I18nRepository.Get("MessageBox", "Title"));

                File.Delete(language);
                // With neither file present, Load still succeeds and reads the neutral file.
                Assert.True(I18nRepository.Load(new CultureInfo("fr-CA")));
                Assert.Equal("DS monitor", I18nRepository.Get("MessageBox", "Title"));
                Assert.Equal("Idle", I18nRepository.Get("Printer", "Idle", "Idle"));
            }
            finally
            {
                File.Delete(culture);
                File.Delete(language);
                // I18nRepository is static, so the neutral texts are loaded again for the tests
                // that follow.
                I18nRepository.Load(CultureInfo.InvariantCulture);
            }
        }

        [Fact]
        public void ShippedMessagesHaveTheirTextsAndArguments()
        {
            I18nRepository.Load(CultureInfo.InvariantCulture);
            // Every message gets six arguments. string.Format throws FormatException for a
            // placeholder index past the last argument, so this also limits the indexes a text may
            // use. The number beside each key is how many leading arguments its text must show.
            object[] args = { "P1", "F1", "C1", "F2", "C2", "URL" };

            foreach (var (key, shown) in new[]
            {
                ("Title", 0), ("AlreadyRunningApplication", 0), ("OneTimeModeCompleted", 0), ("FailStartApplication", 0), ("DownloadUrl", 0),
                ("Caution", 1), ("ConfirmRetryFirmwareUpdate", 1), ("NoRetryFirmwareUpdate", 1), ("ConfirmFirmwareUpdate", 5), ("NoUpdateFirmware", 6)
            })
            {
                string text = string.Format(I18nRepository.Get("MessageBox", key), args);
                Assert.NotEmpty(text);
                Assert.All(args.Take(shown), arg => Assert.Contains((string)arg, text));
            }
            // NotFoundFirmware is given only two arguments, and its text must show the second.
            Assert.Contains("URL", string.Format(I18nRepository.Get("MessageBox", "NotFoundFirmware"), "P1", "URL"));
        }

        [Fact]
        public void IniFileReadsSectionsKeysAndValuesAndSkipsComments()
        {
            string path = Path.Combine(StubData.Folder, "texts.txt");
            // The file holds a pair before any section, a commented section header and key, a
            // value with spaces and an inner '=', and a line without '='.
            File.WriteAllText(path, "orphan=1\n; [Hidden]\n[Main]\n;key=commented\nkey = a=b \nnoValue\n[Other]\nkey=other\n");
            var file = new IniFile { FilePath = path };

            Assert.True(file.Read());
            // The line is split at its first '=' and both sides are trimmed.
            Assert.Equal("a=b", file["Main", "key"]);
            Assert.Equal("other", file["Other", "key"]);
            Assert.False(file.ContainSection("Hidden"));
            Assert.False(file.ContainKey("Main", "noValue"));
            // The pair before the first section is kept under no section.
            Assert.False(file.ContainKey("Main", "orphan"));

            file.FilePath = Path.Combine(StubData.Folder, "missing.txt");
            // A failed read returns false and keeps what was read before.
            Assert.False(file.Read());
            Assert.True(file.ContainKey("Main", "key"));
        }
    }
}
