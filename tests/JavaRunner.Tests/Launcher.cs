using System;
using Xunit;
// A window titled Error from one test must not be seen by another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
namespace JavaRunner.Tests
{
    // Starts JavaRunner.exe as a user does: a copy in a fresh folder, run with mono.
    internal static class Launcher
    {
        public static readonly String Root = findRoot();
        public static readonly String Stub = Root + "/stubs/javaw";
        public static readonly String LibDir = buildLibDir();
        public static readonly String Jar = LibDir + "/hello.jar";

        /// <summary>
        /// Walks up from the test output folder until example/Hello.java is found, so that file
        /// must lie in a folder above it.
        /// </summary>
        private static String findRoot()
        {
            String dir = System.AppDomain.CurrentDomain.BaseDirectory;
            while (!System.IO.File.Exists(dir + "/example/Hello.java"))
            {
                dir = System.IO.Path.GetDirectoryName(dir.TrimEnd('/'));
            }
            return dir;
        }

        /// <summary>
        /// Only hello.jar goes into "my lib", while Hello.class stays in the parent, so the class
        /// path finds Hello through the jar alone. 'e' names Hello as the jar's entry point.
        /// </summary>
        private static String buildLibDir()
        {
            String dir = newFolder(null);
            // A space in the folder's name: the class path and the jar path must stay one argument each.
            System.IO.Directory.CreateDirectory(dir + "/my lib");
            exec("javac", "-d " + dir + " " + Root + "/example/Hello.java");
            exec("jar", "cfe \"" + dir + "/my lib/hello.jar\" Hello -C " + dir + " Hello.class");
            return dir + "/my lib";
        }

        private static System.Diagnostics.Process start(String file, String args, String dir, String path)
        {
            System.Diagnostics.ProcessStartInfo psi = new System.Diagnostics.ProcessStartInfo(file, args);
            psi.WorkingDirectory = dir;
            // Shell execution must be off to redirect output and set PATH. A null path keeps the
            // inherited one.
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = true;
            if (path != null)
            {
                psi.EnvironmentVariables["PATH"] = path;
            }
            return System.Diagnostics.Process.Start(psi);
        }

        private static void exec(String file, String args)
        {
            System.Diagnostics.Process proc = start(file, args, Root, null);
            proc.WaitForExit();
            Assert.True(proc.ExitCode == 0, file + " " + args + " failed");
        }

        // A fresh folder holding JavaRunner.exe and, unless null, its JavaRunner.properties.
        public static String newFolder(String properties)
        {
            String dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.IO.Path.GetRandomFileName());
            System.IO.Directory.CreateDirectory(dir);
            System.IO.File.Copy(System.AppDomain.CurrentDomain.BaseDirectory + "/JavaRunner.exe", dir + "/JavaRunner.exe");
            if (properties != null)
            {
                System.IO.File.WriteAllText(dir + "/JavaRunner.properties", properties);
            }
            return dir;
        }

        // Runs JavaRunner.exe to its end, or ends it after 30 s, and returns what Java printed.
        public static String run(String dir, String path, String args)
        {
            System.Diagnostics.Process proc = start("mono", "JavaRunner.exe " + args, dir, path);
            if (!proc.WaitForExit(30000))
            {
                proc.Kill();
            }
            return proc.StandardOutput.ReadToEnd();
        }

        // Waits for the window titled Error, ends JavaRunner.exe and returns what Java printed.
        public static String runToError(String dir, String path)
        {
            System.Diagnostics.Process proc = start("mono", "JavaRunner.exe", dir, path);
            try
            {
                // --sync waits until a window named exactly Error exists, and exec fails the test
                // if timeout ends it first. The message box never closes itself, hence the Kill.
                exec("timeout", "30 xdotool search --sync --name ^Error$");
            }
            finally
            {
                proc.Kill();
            }
            return proc.StandardOutput.ReadToEnd();
        }
    }
}
