/*
 * Answers the current AppDomain's AssemblyResolve event with assemblies that the runtime could not
 * find by itself. Attach subscribes ResolveAssembly once. Each request is checked in turn against
 * a cache of names that already failed, then against assemblies already loaded, then against
 * manifest resources of the executing assembly listed in the tables the static constructor fills.
 * Resources whose names end in ".compressed" are inflated with DeflateStream into memory before
 * Assembly.Load, and a matching symbol resource, when one is listed, is loaded with them. Names
 * that fail are cached, so later requests for them return null at once.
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
        /// <summary>
        /// Guards nullCache, which ResolveAssembly both reads and writes, because the resolve event
        /// can fire on whichever thread triggers a load.
        /// </summary>
        private static readonly object nullCacheLock;
        /// <summary>
        /// Keys are full requested display names that found nothing. Only the presence of a key
        /// matters; the stored value is always true.
        /// </summary>
        private static readonly Dictionary<string, bool> nullCache;
        /// <summary>
        /// Keys are the lowercased simple name, prefixed with the culture name and a dot for
        /// satellite assemblies. Values are the manifest resource names that LoadStream receives.
        /// </summary>
        private static readonly Dictionary<string, string> assemblyNames;
        /// <summary>
        /// Uses the same key scheme as assemblyNames. Only names listed here get symbol bytes
        /// passed to Assembly.Load.
        /// </summary>
        private static readonly Dictionary<string, string> symbolNames;

        static AssemblyLoader()
        {
            nullCacheLock = new object();
            nullCache = new Dictionary<string, bool>();
            assemblyNames = new Dictionary<string, string>();
            symbolNames = new Dictionary<string, string>();
            
                assemblyNames.Add("costura", "costura.costura.dll.compressed");
                symbolNames.Add("costura", "costura.costura.pdb.compressed");
                // Satellite key: a request for "System.Windows.Interactivity.resources" with
                // culture "de" becomes "de.system.windows.interactivity.resources" in
                // ReadFromEmbeddedResources.
                assemblyNames.Add("de.system.windows.interactivity.resources", "costura.de.system.windows.interactivity.resources.dll.compressed");
                assemblyNames.Add("documentformat.openxml", "costura.documentformat.openxml.dll.compressed");
                assemblyNames.Add("en.system.windows.interactivity.resources", "costura.en.system.windows.interactivity.resources.dll.compressed");
                assemblyNames.Add("es.system.windows.interactivity.resources", "costura.es.system.windows.interactivity.resources.dll.compressed");
                assemblyNames.Add("fr.system.windows.interactivity.resources", "costura.fr.system.windows.interactivity.resources.dll.compressed");
                assemblyNames.Add("icsharpcode.sharpziplib", "costura.icsharpcode.sharpziplib.dll.compressed");
                assemblyNames.Add("it.system.windows.interactivity.resources", "costura.it.system.windows.interactivity.resources.dll.compressed");
                assemblyNames.Add("ja.system.windows.interactivity.resources", "costura.ja.system.windows.interactivity.resources.dll.compressed");
                assemblyNames.Add("ko.system.windows.interactivity.resources", "costura.ko.system.windows.interactivity.resources.dll.compressed");
                assemblyNames.Add("microsoft.practices.servicelocation", "costura.microsoft.practices.servicelocation.dll.compressed");
                symbolNames.Add("microsoft.practices.servicelocation", "costura.microsoft.practices.servicelocation.pdb.compressed");
                assemblyNames.Add("ookii.dialogs.wpf", "costura.ookii.dialogs.wpf.dll.compressed");
                assemblyNames.Add("ru.system.windows.interactivity.resources", "costura.ru.system.windows.interactivity.resources.dll.compressed");
                assemblyNames.Add("system.windows.interactivity", "costura.system.windows.interactivity.dll.compressed");
                assemblyNames.Add("wpffolderbrowser", "costura.wpffolderbrowser.dll.compressed");
                // The culture prefix keeps its mixed case because only the simple name is
                // lowercased, so a request with culture zh-Hans yields exactly this key.
                assemblyNames.Add("zh-Hans.system.windows.interactivity.resources", "costura.zh-Hans.system.windows.interactivity.resources.dll.compressed");
                assemblyNames.Add("zh-Hant.system.windows.interactivity.resources", "costura.zh-Hant.system.windows.interactivity.resources.dll.compressed");
            
        }

        /// <summary>
        /// Maps a null culture to "", the same name the invariant culture reports, so both count as
        /// neutral when compared.
        /// </summary>
        private static string CultureToString(CultureInfo culture)
        {
            if (culture == null)
            {
                return "";
            }
            return culture.Name;
        }

        /// <summary>
        /// Matches only by simple name and culture, ignoring case. A loaded assembly of any version
        /// or public key therefore satisfies the request. Returns null when no loaded assembly
        /// matches.
        /// </summary>
        private static Assembly ReadExistingAssembly(AssemblyName name)
        {
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                var an = asm.GetName();

                if (String.Equals(an.Name, name.Name, StringComparison.InvariantCultureIgnoreCase) &&
                    String.Equals(CultureToString(an.CultureInfo), CultureToString(name.CultureInfo), StringComparison.InvariantCultureIgnoreCase))
                {
                    return asm;
                }
            }

            return null;
        }

        private static void CopyTo(Stream source, Stream destination)
        {
            // Copies in 80 KB chunks until Read returns 0, which marks the end of the source.
            var buffer = new byte[81920];
            int bytesRead;

            while ((bytesRead = source.Read(buffer, 0, buffer.Length)) != 0)
                destination.Write(buffer, 0, bytesRead);
        }

        private static Stream LoadStream(string fullname)
        {
            var current = Assembly.GetExecutingAssembly();

            // Only names ending in ".compressed" are inflated. The whole decompressed content goes
            // into a MemoryStream, and the resource and Deflate streams are disposed before
            // returning.
            if (fullname.EndsWith(".compressed"))
            {
                using (var resource = current.GetManifestResourceStream(fullname))
                using (var gzip = new DeflateStream(resource, CompressionMode.Decompress))
                {
                    var memStream = new MemoryStream();
                    CopyTo(gzip, memStream);
                    // Rewinds so that callers read from the start, because ReadStream reads from
                    // the current position.
                    memStream.Position = 0;

                    return memStream;
                }
            }

            // Uncompressed resources come back as the manifest stream itself, or null when no such
            // resource exists.
            return current.GetManifestResourceStream(fullname);
        }

        private static Stream LoadStream(Dictionary<string, string> resourceNames, string name)
        {
            string resourceName;

            // A name missing from the table yields null, which ReadFromEmbeddedResources takes to
            // mean the assembly is not embedded.
            if (resourceNames.TryGetValue(name, out resourceName))
            {
                return LoadStream(resourceName);    
            }

            return null;
        }

        private static byte[] ReadStream(Stream stream)
        {
            // The buffer is sized from stream.Length, which the MemoryStream produced by
            // LoadStream supports.
            var buffer = new byte[stream.Length];
            stream.Read(buffer, 0, buffer.Length);
            return buffer;
        }

		/// <summary>
		/// Builds the lookup key from the request, reads the assembly bytes, and also reads symbols
		/// when symbolNames holds the same key. For "Ookii.Dialogs.Wpf" with a neutral culture the
		/// key is "ookii.dialogs.wpf". Returns null when assemblyNames lacks the key.
		/// </summary>
		private static Assembly ReadFromEmbeddedResources(Dictionary<string, string> assemblyNames, Dictionary<string, string> symbolNames, AssemblyName requestedAssemblyName)
		{
			var assemblyName = requestedAssemblyName.Name.ToLowerInvariant();
            // Neutral requests carry a culture whose Name is "", so only satellite requests get
            // the culture prefix.
            if (requestedAssemblyName.CultureInfo != null && !String.IsNullOrEmpty(requestedAssemblyName.CultureInfo.Name))
            {
                assemblyName = String.Format("{0}.{1}", requestedAssemblyName.CultureInfo.Name, assemblyName);
            }

			byte[] assemblyData;
			using (var stream = LoadStream(assemblyNames, assemblyName))
			{
				if (stream == null)
					return null;

				assemblyData = ReadStream(stream);
			}
	
			// A missing symbol entry is not an error; in that case the assembly is loaded without
			// symbols by the final Assembly.Load.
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

		/// <summary>
		/// Tries each source in order: the failure cache, assemblies already loaded, embedded
		/// resources, and finally a plain Assembly.Load for names flagged Retargetable.
		/// </summary>
		public static Assembly ResolveAssembly(object sender, ResolveEventArgs e)
		{
            lock (nullCacheLock)
            {
                // Keyed by e.Name exactly as given, so requests for the same assembly that differ
                // in version or token text are separate entries.
                if (nullCache.ContainsKey(e.Name))
                {
                    return null;
                }
            }

		    var requestedAssemblyName = new AssemblyName(e.Name);

            // Checked before the resources, so an assembly already in the domain is reused instead
            // of being loaded a second time from bytes.
            Assembly existing = ReadExistingAssembly(requestedAssemblyName);

		    if (existing != null)
		    {
		        return existing;
		    }

            var assembly = ReadFromEmbeddedResources(assemblyNames, symbolNames, requestedAssemblyName);

		    if (assembly == null)
		    {
		        lock (nullCacheLock)
		        {
		            // The name is cached before the Retargetable fallback runs. That fallback
		            // therefore runs only on the first failing request for this name, and later
		            // requests return null from the cache.
		            nullCache[e.Name] = true;
		        }

		        // Equality holds only when the flags contain Retargetable and nothing else.
		        if (requestedAssemblyName.Flags == AssemblyNameFlags.Retargetable)
		        {
		            // This is needed to load retargetable assemblies
		            assembly = Assembly.Load(requestedAssemblyName);
		        }
		    }

		    return assembly;
		}

        /// <summary>
        /// Holds 0 until the first Attach call, then 1 from then on.
        /// </summary>
        private static int isAttached;

        public static void Attach()
        {
            // Exchange stores 1 and returns the previous value. Only the first caller, even among
            // concurrent calls, sees 0 and subscribes, so the handler is never added twice.
            if (Interlocked.Exchange(ref isAttached, 1) == 1)
            {
                return;
            }

            AppDomain.CurrentDomain.AssemblyResolve += AssemblyLoader.ResolveAssembly;
        }
    }
}
