/*
 * Starts JavaRunner.exe in a fresh folder with different properties and checks what the stub Java
 * prints: the greeting, then progargs, then the command-line arguments, one per line.
 */
using System;
using Xunit;
namespace JavaRunner.Tests
{
    public class RunTests
    {
        [Fact]
        public void RunsJar()
        {
            // Only the first jar line takes effect: lines starting with '#' or ';' and a line
            // without '=' are skipped, and javaargs is read despite its surrounding spaces.
            String dir = Launcher.newFolder("# a comment\n"
                + "jar=" + Launcher.Jar + "\n"
                + ";jar=missing.jar\n"
                + "jar\n"
                + "  javaargs  =  -Dgreeting=Hi  \n"
                + "progargs=alpha\n"
                + "javabin=" + Launcher.Stub + "\n");
            Assert.Equal("Hi\nalpha\ntwo words\n", Launcher.run(dir, null, "\"two words\""));
        }

        [Fact]
        public void RunsMainClassFromLibDir()
        {
            String dir = Launcher.newFolder("mainclass=Hello\n"
                + "libdir=" + Launcher.LibDir + "\n"
                + "progargs=alpha beta\n"
                + "javabin=" + Launcher.Stub + ".exe\n");
            // Each quoted argument must arrive whole, with its inner double quotes kept.
            String output = Launcher.run(dir, null, "\"two words\" 'say \"hi\"'");
            Assert.Equal("Hello\nalpha\nbeta\ntwo words\nsay \"hi\"\n", output);
        }

        [Fact]
        public void FindsJdkOnPath()
        {
            String dir = Launcher.newFolder("jar=" + Launcher.Jar + "\n"
                + "javaargs=-Dgreeting=Found\n");
            String jdk = dir + "/jdk-17";
            System.IO.Directory.CreateDirectory(jdk + "/bin");
            // File.Exists under Mono takes "bin\javaw.exe" literally; Process.Start turns '\' into '/'.
            System.IO.File.Copy(Launcher.Stub + ".exe", jdk + "/bin/javaw.exe");
            System.IO.File.Copy(Launcher.Stub + ".exe", jdk + "/bin\\javaw.exe");
            // With no javabin set and the jdk's bin folder appended after ';', the expected Found
            // comes from the stub copied there.
            String path = System.Environment.GetEnvironmentVariable("PATH") + ";" + jdk + "/bin";
            Assert.Equal("Found\n", Launcher.run(dir, path, ""));
        }
    }
}
