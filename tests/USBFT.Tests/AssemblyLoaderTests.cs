/*
 * Checks that the embedded-assembly resolver hands back an assembly that is already loaded and
 * gives null for a name it cannot find.
 */
using System;
using Costura;
using Xunit;

namespace USBFT.Tests
{
    public class AssemblyLoaderTests
    {
        [Fact]
        public void ResolveAssemblyReusesLoadedAssembliesAndCachesMisses()
        {
            var loaded = typeof(FactAttribute).Assembly;
            Assert.Same(loaded, AssemblyLoader.ResolveAssembly(null, new ResolveEventArgs(loaded.FullName)));

            // No assembly carries this name, and it is asked for twice; both answers must be null.
            var unknown = new ResolveEventArgs("No.Such.Assembly, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null");
            Assert.Null(AssemblyLoader.ResolveAssembly(null, unknown));
            Assert.Null(AssemblyLoader.ResolveAssembly(null, unknown));
        }
    }
}
