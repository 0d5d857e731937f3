using System.IO;
using EDM.Recording;
using Xunit;

namespace Recording.Tests
{
    public class SignalHelperTests
    {
        [Fact]
        public void SigExportTemplate_SavedAndReadBack_KeepsSettings()
        {
            string path = Path.Combine(Path.GetTempPath(), "tmpl_" + Path.GetRandomFileName() + ".xml");
            var tmpl = new SigExportTemplate { isUser = false, nValuePrecision = 7, isUseCommaAsDot = true };
            Assert.True(tmpl.SaveTemplate(path));

            var read = new SigExportTemplate();
            Assert.True(read.ReadTemplate(path));
            Assert.False(read.isUser);
            Assert.Equal(7, read.nValuePrecision);
            Assert.True(read.isUseCommaAsDot);
            Assert.False(read.ReadTemplate(path + ".missing"));
            File.Delete(path);
        }
    }
}
