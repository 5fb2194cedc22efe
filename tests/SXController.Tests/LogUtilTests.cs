using System;
using System.IO;
using log4net.Config;
using SXController.Utility;
using Xunit;

namespace SXController.Tests
{
    public class LogUtilTests
    {
        [Fact]
        public void RotationDeletesUndatedAndOlderThan14DaysAndKeepsTheRest()
        {
            // LogUtil.Initialize joins the path with a backslash, which only Windows resolves.
            XmlConfigurator.Configure(new FileInfo(Path.Combine(AppContext.BaseDirectory, "log4net.config")));
            LogUtil.Instance.Info("rotation test");

            string logDir = Path.Combine(AppContext.BaseDirectory, "log");
            string today = Path.Combine(logDir, DateTime.Now.ToString("yyyyMMdd") + "_SXController.log");
            string recent = Path.Combine(logDir, DateTime.Now.AddDays(-13).ToString("yyyyMMdd") + "_SXController.log");
            string old = Path.Combine(logDir, DateTime.Now.AddDays(-15).ToString("yyyyMMdd") + "_SXController.log");
            string undated = Path.Combine(logDir, "notes.txt");
            File.WriteAllText(recent, "");
            File.WriteAllText(old, "");
            File.WriteAllText(undated, "");

            LogUtil.Rotation();

            Assert.True(File.Exists(today));
            Assert.True(File.Exists(recent));
            Assert.False(File.Exists(old));
            Assert.False(File.Exists(undated));
        }
    }
}
