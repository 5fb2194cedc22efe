using System.IO;
using System.Reflection;
using SXController.Config;
using Xunit;

namespace SXController.Tests
{
    public class ConfigDAOTests
    {
        private static readonly string ConfigPath = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), ConfigDAO.ConfigFileName);

        [Fact]
        public void FirstRunCreatesEncryptedDefaultThenReadsItBack()
        {
            File.Delete(ConfigPath);
            try
            {
                Assert.NotNull(ConfigDAO.Deserialize());
                string json = File.ReadAllText(ConfigPath);
                Assert.DoesNotContain("administrator", json);
                Assert.DoesNotContain("admin12345", json);

                ConfigData cfg = ConfigDAO.Deserialize();
                Assert.Equal("administrator", cfg.CameraList[0].UserName);
                Assert.Equal("admin12345", cfg.CameraList[0].Password);
                Assert.Equal(KeyDownMapName.AutoFocus, cfg.KeyDownMapName[113]);
                foreach (int key in new[] { 37, 38, 39, 40, 33, 34, 35, 36 })
                {
                    Assert.Equal("StopPanTilt", cfg.KeyUpMap[key]);
                }
                Assert.Equal("StopZoom", cfg.KeyUpMap[160]);
                Assert.Equal("StopZoom", cfg.KeyUpMap[162]);
                Assert.Equal("StopFocus", cfg.KeyUpMap[164]);
                Assert.Equal("StopFocus", cfg.KeyUpMap[165]);
            }
            finally
            {
                File.Delete(ConfigPath);
            }
        }

        [Fact]
        public void UnreadableFileGivesNull()
        {
            File.WriteAllText(ConfigPath, "not json");
            try
            {
                Assert.Null(ConfigDAO.Deserialize());
            }
            finally
            {
                File.Delete(ConfigPath);
            }
        }
    }
}
