/*
 * Copies a build output file into a directory named by a two-line config file, choosing the
 * destination from the platform toolset and platform passed on the command line. Main reads the
 * six arguments, finds the config file beside the running executable and takes the output root
 * from its first line and the destination base from its second. It then looks for the file in two
 * bracketed folder layouts under the output root. If both exist, the one created later is used,
 * and it is copied over any existing file at the destination.
 */
using System;
using System.IO;
using System.Diagnostics;

namespace copy2execute
{
    class Program
    {
        static void Main(string[] args)
        {
            // Exactly six arguments are accepted, in the order shown in the message, and any other
            // count stops the run before anything is read.
            if (args.Length != 6)
            {
                Console.WriteLine("参数不足。请重新配置{0}", "（例如：$(ProjectName) $(PlatformToolset) $(Configuration) $(Platform) $(TargetExt) exepath.txt）");
                return;
            }
            String Name = args[0];
            String PlatformToolset = args[1];
            String Configuration = args[2];
            String Platform = args[3];
            String End = args[4];
            String ConfigPath = args[5];

            String CurProPath = Process.GetCurrentProcess().MainModule.FileName;
            // Dropping the file name leaves the executable's own directory, so the config file is
            // found there rather than in the working directory.
            CurProPath = CurProPath.Substring(0, CurProPath.LastIndexOf(Path.DirectorySeparatorChar));
            ConfigPath = CurProPath + Path.DirectorySeparatorChar + ConfigPath;//配置文件路径
            CurProPath = CurProPath.Substring(0, CurProPath.LastIndexOf(Path.DirectorySeparatorChar)) + Path.DirectorySeparatorChar;

            Console.WriteLine("参数列表：{0}    {1}    {2}    {3}    {4}    {5}", Name, PlatformToolset, Configuration, Platform, End, ConfigPath);
            if (!File.Exists(ConfigPath))
            {
                Console.WriteLine(ConfigPath + "文件未找到。");
                return;
            }
            using StreamReader file = new StreamReader(ConfigPath);
            // The first config line replaces the value built above and becomes the root that holds
            // the build output folders.
            CurProPath = file.ReadLine();
            if (CurProPath == null)
            {
                Console.WriteLine(ConfigPath + "文件错误。");
                return;
            }
            string Exepath = file.ReadLine();
            // The destination is built from the second line, a separator, "sys", a toolset suffix,
            // an optional "x64" and a closing separator; for example, "bin" with v100 and x64
            // gives "bin\sys19x64\".
            if (Exepath != null)
                Exepath += Path.DirectorySeparatorChar + "sys";
            else
            {
                Console.WriteLine(ConfigPath + "文件错误。");
                return;
            }
            // Comparisons ignore case, and an unlisted toolset gets the same suffix as v141.
            if (String.Compare(PlatformToolset, "v80", true) == 0)
                Exepath += "17";
            else if (String.Compare(PlatformToolset, "v90", true) == 0)
                Exepath += "18";
            else if (String.Compare(PlatformToolset, "v100", true) == 0)
                Exepath += "19";
            else if (String.Compare(PlatformToolset, "v110", true) == 0)
                Exepath += "20";
            else if (String.Compare(PlatformToolset, "v140", true) == 0)
                Exepath += "21";
            else if (String.Compare(PlatformToolset, "v140R22", true) == 0)
                Exepath += "22";
            else if (String.Compare(PlatformToolset, "v141", true) == 0)
                Exepath += "23";
            else
                Exepath += "23";
            // Only x64 adds a marker, so Win32 and other platforms leave the suffix bare.
            if (String.Compare(Platform, "x64", true) == 0)
                Exepath += "x64";
            Exepath += Path.DirectorySeparatorChar;

            // [Release]-[Win32]-[v110]-[]-[]
            String fPath = String.Format("{0}{6}[{1}]-[{2}]-[{3}]{6}{4}{5}", CurProPath, Configuration, Platform, PlatformToolset, Name, End, Path.DirectorySeparatorChar);
            // The second layout differs only by two trailing empty bracket groups; for example,
            // Release, Win32, v110, Foo and .dll give "[Release]-[Win32]-[v110]-[]-[]\Foo.dll"
            // under the output root.
            String fPath1 = String.Format("{0}{6}[{1}]-[{2}]-[{3}]-[]-[]{6}{4}{5}", CurProPath, Configuration, Platform, PlatformToolset, Name, End, Path.DirectorySeparatorChar);

            if (!Directory.Exists(Exepath))
            {
                Console.WriteLine(Exepath + "不存在。");
                return;
            }

            bool isExist = File.Exists(fPath);
            bool isExist1 = File.Exists(fPath1);

            if (isExist && isExist1)
            {
                DateTime createTime = File.GetCreationTime(fPath);
                DateTime createTime1 = File.GetCreationTime(fPath1);
                // When the creation times are equal, the second layout wins.
                if (createTime <= createTime1)
                    CurProPath = fPath1;
                else
                    CurProPath = fPath;
            }
            else if (isExist && !isExist1)
                CurProPath = fPath;
            else if (!isExist && isExist1)
                CurProPath = fPath1;
            else
            {
                Console.WriteLine("没有找到任何文件！");
                Console.WriteLine("path1:" + fPath);
                Console.WriteLine("path2:" + fPath1);
                return;
            }
            if (!File.Exists(CurProPath))
            {
                Console.WriteLine(CurProPath + "不存在。");
                return;
            }
            // The copy overwrites any existing file and is named from the project name and target
            // extension, not from the source path.
            File.Copy(CurProPath, Exepath + Name + End, true);
            Console.WriteLine("拷贝文件\n" + CurProPath + "\n到\n" + Exepath + "\n成功。");
        }
    }
}
