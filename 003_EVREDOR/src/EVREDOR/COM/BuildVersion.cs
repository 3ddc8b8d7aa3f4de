using System;
using System.IO;
using System.Reflection;

namespace EVREDOR.COM
{
    public class BuildVersion
    {
        public DateTime BuildDate { get; private set; }

        /// <summary>
        /// The build date is the write time of the assembly's file.
        /// </summary>
        public static BuildVersion LoadBuildVersion(Assembly assembly)
        {
            return new BuildVersion { BuildDate = File.GetLastWriteTime(assembly.Location) };
        }
    }
}
