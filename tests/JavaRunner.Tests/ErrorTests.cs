/*
 * Each test starts JavaRunner.exe in a fresh folder and waits for its Error window: a start
 * without properties must write a template, and bad settings must leave Java's output empty.
 */
using System;
using Xunit;
namespace JavaRunner.Tests
{
    public class ErrorTests
    {
        [Fact]
        public void FirstStartWritesTemplate()
        {
            String dir = Launcher.newFolder(null);
            Launcher.runToError(dir, null);
            // Every key is commented out with ';', lines end in CRLF, and there is none after the
            // last.
            Assert.Equal(";jar=\r\n;mainclass=\r\n;libdir=\r\n;progargs=\r\n;javabin=\r\n;javaargs=\r\n;javaweb=",
                System.IO.File.ReadAllText(dir + "/JavaRunner.properties"));
        }

        [Fact]
        public void NeitherJarNorMainClass()
        {
            String dir = Launcher.newFolder("libdir=" + Launcher.LibDir + "\n"
                + "javabin=" + Launcher.Stub + "\n");
            Assert.Equal("", Launcher.runToError(dir, null));
        }

        [Fact]
        public void NoJava()
        {
            String dir = Launcher.newFolder("mainclass=Hello\n"
                + "javabin=" + Launcher.Root + "/missing/javaw\n");
            Assert.Equal("", Launcher.runToError(dir, "/usr/bin:/bin"));
        }
    }
}
