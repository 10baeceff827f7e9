/*
 * Shared by the SDK stand-ins: the folder that keeps their state between runs (STUBS_DATA, else
 * Application.persistentDataPath) and the data files shipped inside this assembly.
 */
using System;
using System.IO;
using System.Reflection;

namespace Stubs
{
    internal static class StubData
    {
        public static string PathOf(string name)
        {
            string dir = Environment.GetEnvironmentVariable("STUBS_DATA") ?? UnityEngine.Application.persistentDataPath;
            Directory.CreateDirectory(dir);
            return Path.Combine(dir, name);
        }

        public static string Shipped(string name)
        {
            using (var reader = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream(name)))
                return reader.ReadToEnd();
        }
    }
}
