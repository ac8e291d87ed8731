/*
 * Checks that lm.exe, run in a temporary directory, reports each license under build/licensee,
 * writes a make targets file for the valid one and skips the invalid one.
 */
using System.IO;
using System.Xml.Serialization;
using FenbeZo;
using Xunit;

namespace Tests
{
    public class LmTests
    {
        /// <summary>
        /// Saves the license as XML; disposing the writer flushes the file before lm.exe reads it.
        /// </summary>
        static void Write(string path, ProductLicense license)
        {
            using (var writer = new StreamWriter(path))
                new XmlSerializer(typeof(ProductLicense)).Serialize(writer, license);
        }

        [Fact]
        public void WritesTargetsForEachValidLicenseFile()
        {
            string dir = Exe.Temp();
            string licensee = Path.Combine(dir, "build", "licensee");
            Directory.CreateDirectory(licensee);
            Write(Path.Combine(licensee, "acme.xml"), new ProductLicense { licenseFileName = "acme.xml", licenseeName = "acme", productName = "ES" });
            // This license names acme.xml as its file but is saved as copy.xml, and it is the one
            // the test expects rejected.
            Write(Path.Combine(licensee, "copy.xml"), new ProductLicense { licenseFileName = "acme.xml", licenseeName = "copy", productName = "ES" });

            string output = Exe.Run("lm.exe", "", dir);

            Assert.Contains("Licensee acme", output);
            Assert.Contains("Product  ES", output);
            Assert.Contains("invalid license", output);
            Assert.DoesNotContain("Licensee copy", output);
            string targets = File.ReadAllText(Path.Combine(licensee, "acme", ".targets.mk"));
            // The targets file must list CC8051 and Win32 as backslash-continued lines ending in a
            // bare newline.
            Assert.Contains("export _TARGETS= \\\n\tCC8051 \\\n\tWin32 \\\n", targets);
            Assert.False(Directory.Exists(Path.Combine(licensee, "copy")));
        }
    }
}
