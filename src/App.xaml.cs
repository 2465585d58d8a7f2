using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;

namespace AwsDynamoDBQueryApp
{
    public partial class App : System.Windows.Application
    {
        public App()
        {
            // Subscribing in the constructor registers the handler before any referenced assembly
            // is loaded, so DLLs embedded as resources are found when normal probing fails.
            AppDomain.CurrentDomain.AssemblyResolve += ResolveAssembly;
        }

        private static Assembly ResolveAssembly(object sender, ResolveEventArgs args)
        {
            Assembly thisAssembly = Assembly.GetExecutingAssembly();

            // Get the Name of the AssemblyFile
            var dllName = args.Name.Substring(0, args.Name.IndexOf(',')) + ".dll";

            // Resource names carry a namespace prefix, so names are matched by suffix.
            IEnumerable<string> resources = thisAssembly.GetManifestResourceNames().Where(s => s.EndsWith(dllName));

            // select DLLs
            if (resources.Any())
            {
                var resourceName = resources.First();

                using (Stream stream = thisAssembly.GetManifestResourceStream(resourceName))
                {
                    // If the Stream is null perhaps the 
                    //  resource Name is wrong - check the spelling 
                    //  and the case
                    if (stream == null) return null;
                    var block = new byte[stream.Length];

                    // Read the stream into the block of bytes
                    stream.Read(block, 0, block.Length);

                    // and return them as an assembly
                    return Assembly.Load(block);
                }
            }
            // Returning null hands resolution back to the runtime.
            return null;
        }
    }

}
