/*
 * Loads an assembly carried as a manifest resource inside the executing assembly, and routes
 * resource lookups to it. The static constructor hooks both AppDomain resolve events and then
 * loads that assembly by name, which is answered by ResolveAssembly. Calling the empty
 * InitializeStatics makes the static constructor run first.
 */
using System;

namespace EmbeddedAssemblies
{
    class EmbeddedAssemblyLoader
    {
        private static readonly System.Reflection.Assembly resourceAssembly;

        static EmbeddedAssemblyLoader()
        {
            System.AppDomain.CurrentDomain.ResourceResolve += new System.ResolveEventHandler(ResolveResource);

            System.AppDomain.CurrentDomain.AssemblyResolve += new System.ResolveEventHandler(ResolveAssembly);

            System.Reflection.Assembly localAssembly = System.Reflection.Assembly.GetExecutingAssembly();
            string name = GetShortAssemblyName(localAssembly);
            // Loading by the '&'-suffixed name depends on ResolveAssembly, so both handlers must
            // be registered before this line.
            resourceAssembly = System.Reflection.Assembly.Load(name);
        }
        internal static void InitializeStatics() { }

        private static System.Reflection.Assembly ResolveAssembly(object sender, System.ResolveEventArgs args)
        {
            System.Reflection.Assembly localAssembly = System.Reflection.Assembly.GetExecutingAssembly();
            string assemblyName = GetShortAssemblyName(localAssembly);
            // Matches by prefix, so "App&" followed by any further text is served. Other names
            // return null, which leaves them to other resolvers.
            if (args.Name.StartsWith(assemblyName))
            {
                // The resource is named exactly like the suffixed name. Its bytes go through
                // ReadResourceSafe before being loaded.
                System.IO.Stream resStream = localAssembly.GetManifestResourceStream(assemblyName);
                byte[] buffer = XAMLStudioControls.ResourceLoading.ResourceDecoder.ReadResourceSafe(97, resStream);
                return System.Reflection.Assembly.Load(buffer);
            }

            return null;
        }

        private static string GetShortAssemblyName(System.Reflection.Assembly assembly)
        {
            string fullName = assembly.FullName;
            int posIndex = fullName.IndexOf(',');
            if (posIndex >= 0)
            {
                fullName = fullName.Substring(0, posIndex);
            }
            return fullName + '&';
        }

        /// <summary>
        /// Returns null until the static constructor has assigned resourceAssembly, which includes
        /// lookups made while it is still loading. Otherwise it returns that assembly only when one
        /// of its resource names equals the requested name exactly.
        /// </summary>
        private static System.Reflection.Assembly ResolveResource(object sender, System.ResolveEventArgs args)
        {
            if (resourceAssembly == null)
            {
                return null;
            }
            foreach (string resourceName in resourceAssembly.GetManifestResourceNames())
            {
                if (resourceName == args.Name)
                {
                    return resourceAssembly;
                }
            }
            return null;
        }

    }
}
