// A plain stand-in for the PSM runtime and SDK: Sce.PlayStation.Core.Environment, and the runtime's
// /Application folder, linked to the running program's folder so the app's own paths resolve.
using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace Sce.PlayStation.Core.Environment
{
    public static class PersistentMemory
    {
        private static readonly string file = Path.Combine(AppContext.BaseDirectory, "PersistentMemory.dat");

        // the 64 KiB block saved by the last Write(), zeros when there is none
        public static byte[] Read()
        {
            return File.Exists(file) ? File.ReadAllBytes(file) : new byte[64 * 1024];
        }

        public static void Write(byte[] data)
        {
            File.WriteAllBytes(file, data);
        }
    }

    public static class SystemMemory
    {
        public static void Dump()
        {
            Console.WriteLine("[SystemMemory] managed heap: " + GC.GetTotalMemory(false) + " bytes, working set: " + System.Environment.WorkingSet + " bytes");
        }
    }

    internal static class ApplicationFolder
    {
        // the PSM runtime serves the app's files at /Application: point it at this program's folder at each start
        [ModuleInitializer]
        internal static void Link()
        {
            var link = new DirectoryInfo("/Application");
            if (link.LinkTarget != null)
            {
                link.Delete();
            }
            if (!link.Exists)
            {
                Directory.CreateSymbolicLink(link.FullName, AppContext.BaseDirectory);
            }
        }
    }
}
