/*
 * Checks how CmdLineParams.Parse maps command-line arguments onto its properties, and how
 * TryReadMemMappedIcaFile fills IcaFileContent from a file handle named on the command line. The
 * tests expect keys to match in any letter case and even after a prefix such as "x". They expect
 * unknown keys to be skipped. An argument ending in .ICA is expected to be taken whole as the file
 * path, before any key inside it is looked for.
 */
using System.IO;
using Obrotro.CDViewer;
using Xunit;

namespace CDViewer.Tests
{
    public class CmdLineParamsTests
    {
        [Fact]
        public void KeysMatchInAnyCaseAndAnywhereInTheArgument()
        {
            var parameters = CmdLineParams.Parse(new[] { "/TransactionId:abc-1", "x/storeurl:https://store", "/unknown:1", "/extsessionid:7" });
            Assert.Equal("abc-1", parameters.TransactionId);
            Assert.Equal("https://store", parameters.StoreUrl);
            Assert.Equal("7", parameters.CcmSessionId);
        }

        [Fact]
        public void AnArgumentEndingInIcaIsAFilePathBeforeAnyKey()
        {
            var parameters = CmdLineParams.Parse(new[] { "/transactionid:launch.ICA", "notes.txt" });
            Assert.Equal("/transactionid:launch.ICA", parameters.IcaFilePath);
            Assert.Null(parameters.TransactionId);
        }

        [Fact]
        public void TheBrowserExtensionFlagTakesOnlyABoolean()
        {
            Assert.True(CmdLineParams.Parse(new[] { "/isbrowserextensionlaunch:True" }).IsBrowserExtensionLaunch);
            // The value 1 is not read as true, so only boolean text such as True sets the flag.
            Assert.False(CmdLineParams.Parse(new[] { "/isbrowserextensionlaunch:1" }).IsBrowserExtensionLaunch);
        }

        [Fact]
        public void SharedLaunchContentIsReadFromARealFileHandle()
        {
            string path = LaunchTests.SharedContentFile("[ApplicationServers]\r\nDesktop1=\r\n");
            using var file = new FileStream(path, FileMode.Open, FileAccess.Read);
            // The handle's numeric value and the file's length are passed as text, the way a
            // launching program shares its content. The file stays open through the read so that
            // the handle remains valid.
            var parameters = CmdLineParams.Parse(new[] { "/icafilecontent:" + file.SafeFileHandle.DangerousGetHandle(), "/icacontentsize:" + file.Length });
            CmdLineParams.TryReadMemMappedIcaFile(parameters);
            Assert.Equal("[ApplicationServers]\r\nDesktop1=\r\n", parameters.IcaFileContent);

            // A value that is not a number is expected to leave IcaFileContent null without
            // throwing.
            var notAHandle = CmdLineParams.Parse(new[] { "/icafilecontent:key" });
            CmdLineParams.TryReadMemMappedIcaFile(notAHandle);
            Assert.Null(notAHandle.IcaFileContent);
        }
    }
}
