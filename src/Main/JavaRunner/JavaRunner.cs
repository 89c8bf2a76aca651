/*
 * Launches a Java program on Windows from settings in a properties file named after the launcher
 * executable. Config reads that file, or creates a commented-out template if it is missing.
 * JavaLocator lists javaw.exe installations found through PATH and a few fixed folders, each
 * wrapped in a JavaBin. Main takes the configured javabin if that file exists, otherwise the first
 * located Java. It then builds one command line, either for -jar or for -classpath with a main
 * class, starts Java with it and blocks until Java exits.
 */
using System;
namespace JavaRunner
{
    /// <summary>
    /// Reads key=value settings once, in its constructor; the getters only return what was parsed.
    /// </summary>
    internal class Config
    {
        /// <summary>
        /// Set only after a file was read that supplied either jar or mainclass; a freshly written
        /// template leaves it false.
        /// </summary>
        private bool configOk;
        private String mainClass;
        private String libDir;
        private String jarFile;
        private String programArgs;
        private String javaBin;
        private String javaWebUrl;
        private String javaArgs;

        /// <summary>
        /// The settings path is the executable path with a trailing ".exe" swapped for
        /// ".properties", so "C:\app\run.exe" reads "C:\app\run.properties".
        /// </summary>
        public Config()
        {
            string exePath = System.Windows.Forms.Application.ExecutablePath;
            if (exePath.EndsWith(".exe"))
            {
                exePath = exePath.Substring(0,exePath.Length-4);
            }
            exePath += ".properties";
            if (System.IO.File.Exists(exePath))
            {
                System.IO.StreamReader file = System.IO.File.OpenText(exePath);
                string line = file.ReadLine();
                while(line != null)
                {

                    line = line.Trim();
                    // Lines starting with # or ; are comments, which is why the template below
                    // prefixes every key with ';'.
                    if ((!(line.StartsWith("#"))) && (!(line.StartsWith(";"))))
                    {
                        // The limit of 2 keeps any later '=' inside the value, so "javaargs=-Dx=1"
                        // yields the value "-Dx=1".
                        string[] opt = line.Split(new Char[] { '=' }, 2);
                        // A line with no '=' gives a one-element array, and opt[1] throws; the
                        // catch skips that line. Keys match exactly and case-sensitively, and a
                        // repeated key overwrites the earlier value.
                        try
                        {
                            if (opt[0].Trim().CompareTo("jar") == 0)
                            {
                                jarFile = opt[1].Trim();
                            }
                            else if (opt[0].Trim().CompareTo("mainclass") == 0)
                            {
                                mainClass = opt[1].Trim();
                            }
                            else if (opt[0].Trim().CompareTo("libdir") == 0)
                            {
                                libDir = opt[1].Trim();
                            }
                            else if (opt[0].Trim().CompareTo("progargs") == 0)
                            {
                                programArgs = opt[1].Trim();
                            }
                            else if (opt[0].Trim().CompareTo("javabin") == 0)
                            {
                                javaBin = opt[1].Trim();
                            }
                            else if (opt[0].Trim().CompareTo("javaargs") == 0)
                            {
                                javaArgs = opt[1].Trim();
                            }
                            else if (opt[0].Trim().CompareTo("javaweb") == 0)
                            {
                                javaWebUrl = opt[1].Trim();
                            }
                        }
                        catch (Exception e)
                        {

                        }
                    }

                    line = file.ReadLine();
                }
                file.Close();
                // An empty value such as "jar=" still counts, because it stores "" rather than
                // null.
                if (jarFile != null)
                {
                    configOk = true;
                }
                else
                {
                    if (mainClass != null)
                    {
                        configOk = true;
                    }
                }

            }
            else
            {
                // The template has every key disabled, so the next run still finds neither jar nor
                // mainclass and reports a configuration error until the user edits it.
                string cfg = ";jar=\r\n";
                cfg += ";mainclass=\r\n";
                cfg += ";libdir=\r\n";
                cfg += ";progargs=\r\n";
                cfg += ";javabin=\r\n";
                cfg += ";javaargs=\r\n";
                cfg += ";javaweb=";
                System.IO.File.WriteAllText(exePath, cfg);
            }
        }

        public String getWebUrl()
        {
            return javaWebUrl;
        }
        public bool isConfigOK()
        {
            return configOk;
        }
        /// <summary>
        /// The jar setting takes precedence: when both jar and mainclass are set, Main launches
        /// with -jar.
        /// </summary>
        public bool isRunJarFile()
        {
            return jarFile != null;
        }
        public String getJarFile()
        {
            return jarFile;
        }
        public String getMainClass()
        {
            return mainClass;
        }
        public String getLibDir()
        {
            return libDir;
        }
        public String getProgramArgs()
        {
            return programArgs;
        }
        public String getJavaBin()
        {
            return javaBin;
        }
        public String getJavaArgs()
        {
            return javaArgs;
        }
        /// <summary>
        /// Starts with the current directory and appends every file in libdir, whatever its
        /// extension, joined with ';'. With libdir "lib" holding a.jar and b.jar, this returns
        /// ".;lib\a.jar;lib\b.jar". A relative libdir is resolved against the current directory.
        /// </summary>
        public String getClassPath()
        {
            string cp = ".";
            if (libDir != null)
            {
                string[] files = System.IO.Directory.GetFiles(libDir);
                for (int i = 0; i < files.Length; i++)
                {
                    cp = cp + ";" + files[i];
                }
            }
            return cp;
        }

    }
    internal class JavaBin
    {
        /// <summary>
        /// JavaLocator uses 0 for a folder that matches neither kind and skips it.
        /// </summary>
        public static readonly int JDK = 1;
        public static readonly int JRE = 2;
        private String path;
        private String version;
        private int type;
        public JavaBin(String path, String version, int type)
        {
            this.path = path;
            this.version = version;
            this.type = type;
        }
        public String getPath()
        {
            return path;
        }
        public String getVersion()
        {
            return version;
        }
        public int getType()
        {
            return type;
        }
    }

    /// <summary>
    /// Collects candidates in a fixed order: PATH entries in PATH order, then subfolders of each
    /// fixed install directory. The same installation can be listed twice.
    /// </summary>
    internal class JavaLocator
    {
        private static String[] javaDirs = {"C:\\Program Files\\Java",
        "C:\\Java",
        "C:\\Program Files (x86)\\Java"
        };
        private System.Collections.ArrayList javaList = new System.Collections.ArrayList();
        public JavaLocator()
        {
            String pathEnv = System.Environment.GetEnvironmentVariable("PATH");
            foreach (String dir in pathEnv.Split(new Char[] { ';' }))
            {
                int type = 0;
                // Matching is case-sensitive and checks "jdk" before "jre", so a path containing
                // both counts as a JDK.
                if ((dir.Contains("jdk"))&&(dir.Contains("bin")))
                {
                    type = JavaBin.JDK;
                }
                else if ((dir.Contains("jre"))&&(dir.Contains("bin")))
                {
                    type = JavaBin.JRE;
                }
                if (type != 0)
                {
                    String exePath = dir+"\\javaw.exe";
                    if (System.IO.File.Exists(exePath))
                    {
                        String ver="";
                        try
                        {
                            // The version is the last path segment minus its first three
                            // characters. For a PATH entry ending in "\bin", that segment is
                            // "bin", so the version is "". A trailing backslash makes Substring
                            // throw, and ver stays "".
                            String[] jd = dir.Split(new Char[] {'\\' });
                            String jverStr = jd[jd.Length - 1];
                            ver = jverStr.Substring(3, jverStr.Length - 3);
                        }
                        catch (Exception e)
                        {
                        }
                        JavaBin jb = new JavaBin(exePath, ver, type);
                        javaList.Add(jb);
                    }
                }
            }
            for (int i = 0; i < javaDirs.Length; i++)
            {
                String jinstDir = javaDirs[i];
                if (System.IO.Directory.Exists(jinstDir)) { 
                    foreach(String dir in System.IO.Directory.GetDirectories(jinstDir))
                    {
                        int type = 0;
                        if (dir.Contains("jdk"))
                        {
                            type = JavaBin.JDK;
                        }
                        else if (dir.Contains("jre"))
                        {
                            type = JavaBin.JRE;
                        }
                        if (type != 0)
                        {
                            String exePath = dir + "\\bin\\javaw.exe";
                            if (System.IO.File.Exists(exePath))
                            {
                                String ver = "";
                                try
                                {
                                    String[] jd = dir.Split(new Char[] { '\\' });
                                    String jverStr = jd[jd.Length - 1];
                                    // For "C:\Program Files\Java\jdk1.8.0_202" the last segment is
                                    // "jdk1.8.0_202", giving version "1.8.0_202"; a name shorter
                                    // than three characters throws and leaves "".
                                    ver = jverStr.Substring(3, jverStr.Length - 3);
                                }
                                catch (Exception e)
                                {
                                }
                                JavaBin jb = new JavaBin(exePath, ver, type);
                                javaList.Add(jb);
                            }
                        }
                    }

                }
            }
        }
        /// <summary>
        /// Returns the first candidate found, so a PATH entry wins over the fixed folders; null
        /// when nothing was found.
        /// </summary>
        public JavaBin getDefaultJava()
        {
            if (javaList.Count == 0)
            {
                return null;
            }
            else
            {
                return (JavaBin) javaList[0];
            }
        }
        public JavaBin[] getAllJavaBins()
        {
            JavaBin[] jbins = new JavaBin[javaList.Count];
            for (int i = 0; i < javaList.Count; i++)
            {
                jbins[i] = (JavaBin) javaList[i];
            }
            return jbins;
        }
    }

    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            for (int i = 0; i < 2; i++)
            {
                Config cfg = new Config();

                bool javaOk = false;
                String javaBin = cfg.getJavaBin();
                if (javaBin != null)
                {
                    // A javabin given without an extension, such as "C:\jdk\bin\javaw", gets
                    // ".exe" appended before the existence check.
                    if (!javaBin.EndsWith(".exe"))
                    {
                        javaBin += ".exe";
                    }
                    if (System.IO.File.Exists(javaBin))
                    {
                        javaOk = true;
                    }
                }
                // A configured javabin that is missing falls back silently to the located default.
                if (!javaOk)
                {
                    JavaLocator jl = new JavaLocator();
                    JavaBin jb = jl.getDefaultJava();
                    if (jb != null)
                    {
                        javaOk = true;
                        javaBin = jb.getPath();
                    }
                }
                // Configuration is checked only after Java is resolved, so a bad config stops here
                // even when Java was found.
                if (!cfg.isConfigOK())
                {
                    System.Windows.Forms.MessageBox.Show("Configuration file error!", "Error");
                    return;
                }
                if (!javaOk)
                {
                    System.Windows.Forms.MessageBox.Show("Java (JDK), was not found! Please install it.", "Error");
                    String jurl = cfg.getWebUrl();
                    if (jurl == null)
                    {
                        jurl = "http://www.oracle.com/technetwork/java/javase/downloads/";
                    }
                    // Starting the URL as a process hands it to the shell, which normally opens
                    // the default browser; a javaweb setting replaces the built-in address.
                    System.Diagnostics.Process jproc = new System.Diagnostics.Process();
                    jproc.StartInfo.FileName = jurl;
                    jproc.Start();
                }
                else
                {
                    String javaCommandLine = "";
                    if (cfg.getJavaArgs() != null)
                    {
                        // javaargs is passed through unquoted, so it may carry several JVM options
                        // separated by spaces.
                        javaCommandLine = cfg.getJavaArgs()+" ";
                    }
                    if (cfg.isRunJarFile())
                    {
                        javaCommandLine = javaCommandLine + "-jar " + quoteArgument(cfg.getJarFile());
                        if (cfg.getProgramArgs() != null)
                        {
                            // progargs is inserted raw, before the launcher's own arguments, which
                            // are quoted one by one.
                            javaCommandLine = javaCommandLine + " " + cfg.getProgramArgs();
                        }
                        for (int j = 0; j < args.Length; j++)
                        {
                            javaCommandLine = javaCommandLine + " " + quoteArgument(args[j]);
                        }
                        // WaitForExit keeps the launcher alive until Java ends, so whatever
                        // started the launcher waits for the Java program.
                        System.Diagnostics.Process proc = System.Diagnostics.Process.Start(javaBin, javaCommandLine);
                        proc.WaitForExit();
                    }
                    else
                    {
                        String cp = cfg.getClassPath();
                        // The classpath is quoted because jar paths may contain spaces; the main
                        // class name is inserted as given.
                        javaCommandLine = javaCommandLine + "-classpath " + quoteArgument(cp) + " " + cfg.getMainClass();
                        String pargs = cfg.getProgramArgs();
                        if ((pargs != null) && (pargs.Length >= 0))
                        {
                            javaCommandLine = javaCommandLine + " " + pargs;
                        }
                        for (int j = 0; j < args.Length; j++)
                        {
                            javaCommandLine = javaCommandLine + " " + quoteArgument(args[j]);
                        }

                        System.Diagnostics.Process proc = System.Diagnostics.Process.Start(javaBin, javaCommandLine);
                        proc.WaitForExit();
                    }
                }
                break;
            }
        }

        /// <summary>
        /// Quotes an argument so that the usual Windows command-line parsing yields it back
        /// unchanged. Arguments that are non-empty and free of spaces, tabs and quotes pass
        /// through; an empty string becomes "".
        /// </summary>
        private static String quoteArgument(String arg)
        {
            if (arg.Length > 0 && arg.IndexOfAny(new Char[] { ' ', '\t', '"' }) < 0)
            {
                return arg;
            }
            System.Text.StringBuilder sb = new System.Text.StringBuilder("\"");
            int backslashes = 0;
            foreach (Char ch in arg)
            {
                // Backslashes are counted, not emitted yet, because how many to write depends on
                // what follows them.
                if (ch == '\\')
                {
                    backslashes++;
                    continue;
                }
                if (ch == '"')
                {
                    // Backslashes before a quote are doubled, and one more escapes the quote
                    // itself: x\"y becomes "x\\\"y".
                    sb.Append('\\', backslashes * 2 + 1);
                }
                else
                {
                    // Backslashes before any other character are literal and are copied unchanged.
                    sb.Append('\\', backslashes);
                }
                backslashes = 0;
                sb.Append(ch);
            }
            // Trailing backslashes are doubled so the closing quote is not escaped: C:\My Dir\
            // becomes "C:\My Dir\\".
            sb.Append('\\', backslashes * 2);
            sb.Append('"');
            return sb.ToString();
        }
    }
}
