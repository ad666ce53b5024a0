using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using log4net.Appender;
using log4net.Layout;
using Loggers;
using Xunit;

namespace Ixnotro.Tests.Foundation
{
    public class LoggerTests
    {
        // Built as the programs' own ModuleLoggers build theirs (024 Updater's pattern).
        private class TestModuleLogger : Logger
        {
            public TestModuleLogger(string basePath, string prefix) : base(basePath)
            {
                var model = new LogModel(typeof(LoggerTests).Namespace, typeof(LoggerTests).Namespace, prefix);
                SetMap(new Dictionary<string, LogModel> { [model.NameSpace] = model });
                var layout = new PatternLayout { ConversionPattern = Pattern };
                layout.ActivateOptions();
                AddAppenders(new List<IAppender> { CreateAppender(basePath, model.Name1, prefix, layout) });
            }
        }

        [Fact]
        public void LogLineLandsInFileUnderGivenFolder()
        {
            var dir = Path.Combine(TestDirs.New(), "Logs");
            _ = new TestModuleLogger(dir, "Test_");

            LoggerEx.Log(new IOException("disk gone"));

            var file = Path.Combine(dir, "Test_" + typeof(LoggerTests).Namespace + ".txt");
            for (var i = 0; i < 50 && !(File.Exists(file) && new FileInfo(file).Length > 0); i++)
                Thread.Sleep(100);
            var text = File.ReadAllText(file);
            Assert.Contains("disk gone", text);
            Assert.Contains(nameof(LoggerTests), text);
        }
    }
}
