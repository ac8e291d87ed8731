/*
 * Tests the two FenbeZo license readers against license files written here with XmlSerializer,
 * then the Brarobex data logger and Recycle. Each license case checks return code and message
 * together: the readers answer a missing file differently, and an expired license is reported as
 * expired although its keys are also wrong.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Brarobex;
using FenbeZo;
using Xunit;

namespace Tests
{
    public class FenbeZoTests
    {
        static string Write<T>(T license)
        {
            string path = Path.Combine(Exe.Temp(), "license.xml");
            using (var writer = new StreamWriter(path))
                new XmlSerializer(typeof(T)).Serialize(writer, license);
            return path;
        }

        /// <summary>
        /// The feature keys "0" and "1" do not pass the key check, so a license in date still fails
        /// it.
        /// </summary>
        static ProductLicense License(string version, DateTime expires)
        {
            return new ProductLicense
            {
                licenseVersion = version, licenseFileName = "license.xml", GUID = "guid", productName = "ES",
                productVersion = "1.0", featureCount = 2, expires = expires,
                Features = new[] { new Feature(FeatureCode.Analyse, "0"), new Feature(FeatureCode.Query, "1") }
            };
        }

        [Fact]
        public void DecodeLicenseRefusesMissingFileOtherVersionExpiryAndWrongKeys()
        {
            SLicFeatures features;
            // The current reader gives 2 and the version message for a missing file, the same as
            // for version 0.1.
            Assert.Equal(2, ProductLicense.DecodeLicense(Path.Combine(Exe.Temp(), "none.xml"), out features));
            Assert.Equal("Bad license file version", features.ostrMsg);

            Assert.Equal(2, ProductLicense.DecodeLicense(Write(License("0.1", DateTime.Now.AddDays(1))), out features));
            Assert.Equal("Bad license file version", features.ostrMsg);

            Assert.Equal(0, ProductLicense.DecodeLicense(Write(License("0.0", DateTime.Now.AddDays(-1))), out features));
            Assert.Equal("License has expired", features.ostrMsg);

            string current = Write(License("0.0", DateTime.Now.AddDays(1)));
            // In date but with wrong keys: 1, no valid license, and a 0 for each of the two
            // features.
            Assert.Equal(1, ProductLicense.DecodeLicense(current, out features));
            Assert.Equal("License is not valid", features.ostrMsg);
            Assert.False(features.bValidLicense);
            Assert.Equal(new[] { 0, 0 }, features.oarryiFeatures);
            // isLicenseFile accepts the file though its keys fail, and Load sets licenseFileName
            // to the path it read rather than the name written in.
            Assert.True(ProductLicense.isLicenseFile(current));
            Assert.Equal(current, ProductLicense.Load(current).licenseFileName);
        }

        [Fact]
        public void DecodeLicenseV0RefusesMissingUnreadableExpiredAndWrongKeys()
        {
            SLicFeatures features;
            // The older reader gives 0 and its own message for a missing file, and 2 for a file
            // that is not XML.
            Assert.Equal(0, ProductLicense_v00_00.DecodeLicense(Path.Combine(Exe.Temp(), "none.xml"), out features));
            Assert.Equal("License file not found or failed to open", features.ostrMsg);

            string text = Path.Combine(Exe.Temp(), "text.xml");
            File.WriteAllText(text, "not xml");
            Assert.Equal(2, ProductLicense_v00_00.DecodeLicense(text, out features));
            Assert.Equal("Error processing license file", features.ostrMsg);

            var license = new ProductLicense_v00_00
            {
                licenseVersion = "0.0", GUID = "guid", productName = "ES", featureCount = 1, expires = DateTime.Now.AddDays(-1),
                Features = new[] { new Feature_v00_00(FeatureCode.Audio, new Version(1, 0), Purpose.companyLicense, "k") }
            };
            Assert.Equal(0, ProductLicense_v00_00.DecodeLicense(Write(license), out features));
            Assert.Equal("License has expired", features.ostrMsg);

            license.expires = DateTime.Now.AddDays(1);
            Assert.Equal(1, ProductLicense_v00_00.DecodeLicense(Write(license), out features));
            Assert.Equal("License is not valid", features.ostrMsg);
            Assert.False(features.bValidLicense);
            Assert.Equal(new[] { 0 }, features.oarryiFeatures);
        }
    }

    public class BrarobexTests
    {
        [Fact]
        public void DataLoggerWritesHourlyNumberedCsvFiles()
        {
            // The logger's settings are static; FilePath keeps its trailing separator.
            DataLogger.FilePath = Exe.Temp() + Path.DirectorySeparatorChar;
            DataLogger.FilePrefix = "em";
            DataLogger.FileHeader = "EM log";
            DataLogger.DataHeader = "value";
            // 14 February is day 31 + 14 = 45 of the year, and 13:00:01.500 is 13 × 3,600,000 +
            // 1,000 + 500 = 46,801,500 ms since midnight, the TotalMs column.
            var now = new DateTime(2024, 2, 14, 13, 0, 1, 500);

            DataLogger.WriteSample(now, 1, "a");
            // WriteBlock puts each value followed by ", " on the line after the ID.
            DataLogger.WriteBlock(now, 2, new[] { 7, 8 });
            DataLogger.Flush();
            // After Flush the next sample in the same hour opens a new file numbered _1; the next
            // hour starts again at _0.
            DataLogger.WriteSample(now, 1, "b");
            string second = DataLogger.FileName;
            DataLogger.WriteSample(now.AddHours(1), 1, "c");
            DataLogger.Flush();

            string first = DataLogger.FilePath + "em2024-45-13_0.csv";
            Assert.Equal(DataLogger.FilePath + "em2024-45-13_1.csv", second);
            Assert.Equal(DataLogger.FilePath + "em2024-45-14_0.csv", DataLogger.FileName);
            Assert.Equal(new[] {
                "EM log",
                "Day, Hour, Min, Sec, Millisecond, TotalMs, ID, value",
                "45, 13, 0, 1, 500, 46801500, 1, a",
                "45, 13, 0, 1, 500, 46801500, 2, 7, 8, " }, File.ReadAllLines(first));
            Assert.EndsWith("46801500, 1, b", File.ReadAllText(second));

            string file = Path.Combine(Exe.Temp(), "file");
            File.WriteAllText(file, "");
            // An unmakeable folder throws IOException, and Flush must still return within 5 s.
            DataLogger.FilePath = file + Path.DirectorySeparatorChar;
            Assert.Throws<IOException>(() => DataLogger.WriteSample(now, 1, "d"));
            Assert.True(System.Threading.Tasks.Task.Run(() => DataLogger.Flush()).Wait(5000));
        }

        [Fact]
        public void RecycleMovesTheFileIntoTheTrash()
        {
            string data = Exe.Temp();
            string file = Path.Combine(Exe.Temp(), "old.txt");
            File.WriteAllText(file, "old");
            // Recycle puts the file in the freedesktop trash under XDG_DATA_HOME, set here for
            // this process, so it lands in Trash/files there.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", data);

            Assert.True(Shell32.Recycle(file));

            Assert.False(File.Exists(file));
            Assert.Equal("old", File.ReadAllText(Path.Combine(data, "Trash", "files", "old.txt")));
        }
    }
}
