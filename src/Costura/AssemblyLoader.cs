/*
 * Serves assembly loads that the runtime cannot satisfy from resources embedded in the executing
 * assembly. Attach hooks ResolveAssembly onto the current AppDomain's AssemblyResolve event once.
 * Each request is checked, in order, against a cache of names already known to be missing, then
 * assemblies already loaded in the domain, then the name-to-resource map filled by the static
 * constructor. Resources whose names end in ".compressed" are Deflate-decompressed into memory
 * before loading, and a symbol resource mapped under the same key is loaded alongside.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Threading;

namespace Costura
{
    static class AssemblyLoader
    {
        static object nullCacheLock = new object();

        /// <summary>
        /// Full requested names that no resource matched, guarded by nullCacheLock because the
        /// resolve event can fire on several threads.
        /// </summary>
        static Dictionary<string, bool> nullCache = new Dictionary<string, bool>();

        /// <summary>
        /// Lowercased simple name, prefixed with the culture name for culture-specific requests,
        /// mapped to a manifest resource name.
        /// </summary>
        static Dictionary<string, string> assemblyNames = new Dictionary<string, string>();

        /// <summary>
        /// Uses the same keys as assemblyNames but points at symbol data passed to Assembly.Load
        /// with the assembly bytes.
        /// </summary>
        static Dictionary<string, string> symbolNames = new Dictionary<string, string>();

        /// <summary>
        /// Holds 0 until Attach first runs, then 1; changed only through Interlocked.Exchange.
        /// </summary>
        static int isAttached;

        /// <summary>
        /// The invariant culture has an empty Name, so null and invariant cultures compare equal.
        /// </summary>
        static string CultureToString(CultureInfo culture)
        {
            if (culture == null)
            {
                return "";
            }

            return culture.Name;
        }

        static Assembly ReadExistingAssembly(AssemblyName name)
        {
            var currentDomain = AppDomain.CurrentDomain;
            var assemblies = currentDomain.GetAssemblies();

            foreach (var assembly in assemblies)
            {
                var assemblyName = assembly.GetName();
                // Matches on simple name and culture only, case-insensitively, so a loaded
                // assembly of any version or key satisfies the request.
                if (string.Equals(assemblyName.Name, name.Name, StringComparison.InvariantCultureIgnoreCase) && string.Equals(CultureToString(assemblyName.CultureInfo), CultureToString(name.CultureInfo), StringComparison.InvariantCultureIgnoreCase))
                {
                    return assembly;
                }
            }

            return null;
        }

        static void CopyTo(Stream source, Stream destination)
        {
            var buffer = new byte[81920];
            int read;

            while ((read = source.Read(buffer, 0, buffer.Length)) != 0)
            {
                destination.Write(buffer, 0, read);
            }
        }

        static Stream LoadStream(string fullName)
        {
            var executingAssembly = Assembly.GetExecutingAssembly();

            if (fullName.EndsWith(".compressed"))
            {
                using (var stream = executingAssembly.GetManifestResourceStream(fullName))
                using (var compressStream = new DeflateStream(stream, CompressionMode.Decompress))
                {
                    var memStream = new MemoryStream();
                    CopyTo(compressStream, memStream);

                    // Rewinds the copy so callers read from the start after decompression.
                    memStream.Position = 0;
                    return memStream;
                }
            }

            return executingAssembly.GetManifestResourceStream(fullName);
        }

        static Stream LoadStream(Dictionary<string, string> resourceNames, string name)
        {
            string resourceName;
            if (resourceNames.TryGetValue(name, out resourceName))
            {
                return LoadStream(resourceName);
            }

            return null;
        }

        static byte[] ReadStream(Stream stream)
        {
            var buffer = new byte[stream.Length];
            stream.Read(buffer, 0, buffer.Length);
            return buffer;
        }

        static Assembly ReadFromEmbeddedResources(Dictionary<string, string> assemblyNames, Dictionary<string, string> symbolNames, AssemblyName requestedAssemblyName)
        {
            // For example, "Newtonsoft.Json" with neutral culture becomes key "newtonsoft.json",
            // mapped to "costura.newtonsoft.json.dll.compressed"; with culture "de" the key would
            // be "de.newtonsoft.json".
            var assemblyName = requestedAssemblyName.Name.ToLowerInvariant();
            if (requestedAssemblyName.CultureInfo != null && !string.IsNullOrEmpty(requestedAssemblyName.CultureInfo.Name))
            {
                assemblyName = requestedAssemblyName.CultureInfo.Name + "." + assemblyName;
            }

            byte[] assemblyData;
            using (var stream = LoadStream(assemblyNames, assemblyName))
            {
                if (stream == null)
                {
                    return null;
                }
                assemblyData = ReadStream(stream);
            }

            using (var stream = LoadStream(symbolNames, assemblyName))
            {
                if (stream != null)
                {
                    var symbolData = ReadStream(stream);
                    return Assembly.Load(assemblyData, symbolData);
                }
            }

            return Assembly.Load(assemblyData);
        }

        public static Assembly ResolveAssembly(object sender, ResolveEventArgs e)
        {
            // Names that already failed return null immediately, without rescanning loaded
            // assemblies or resources.
            lock (nullCacheLock)
            {
                if (nullCache.ContainsKey(e.Name))
                {
                    return null;
                }
            }

            var requestedAssemblyName = new AssemblyName(e.Name);

            var existingAssembly = ReadExistingAssembly(requestedAssemblyName);
            if (existingAssembly != null)
            {
                return existingAssembly;
            }

            var assembly = ReadFromEmbeddedResources(assemblyNames, symbolNames, requestedAssemblyName);

            if (assembly == null)
            {
                lock (nullCacheLock)
                {
                    nullCache[e.Name] = true;
                }

                // Only retargetable references get a second attempt through the normal loader; any
                // other miss returns null.
                var flags = requestedAssemblyName.Flags;
                var hasRetargetableFlag = (flags & AssemblyNameFlags.Retargetable) != 0;
                if (hasRetargetableFlag)
                {
                    assembly = Assembly.Load(requestedAssemblyName);
                }
            }

            return assembly;
        }

        public static void Attach()
        {
            // Exchange returns the previous value, so only the first call adds the handler and
            // repeated calls return.
            if (Interlocked.Exchange(ref isAttached, 1) == 1)
            {
                return;
            }

            AppDomain.CurrentDomain.AssemblyResolve += ResolveAssembly;
        }

        static AssemblyLoader()
        {
            // Keys are lowercase to match the lowercased names built in ReadFromEmbeddedResources.
            assemblyNames.Add("costura", "costura.costura.dll.compressed");
            assemblyNames.Add("mysql.data", "costura.mysql.data.dll.compressed");
            assemblyNames.Add("newtonsoft.json", "costura.newtonsoft.json.dll.compressed");
        }
    }
}
