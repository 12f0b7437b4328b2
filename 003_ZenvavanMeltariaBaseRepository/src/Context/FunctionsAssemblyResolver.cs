/*
 * Lets assembly loads that fail on their full identity retry by simple name alone, so a request
 * for one version can bind to whichever version the loader finds. RedirectAssembly installs the
 * handler on the current AppDomain.
 */
using System;
using System.Linq;
using System.Reflection;

namespace Zenvavan.Meltaria.Base.Repository.Context
{
    public class FunctionsAssemblyResolver
    {
        public static void RedirectAssembly()
        {
            AppDomain.CurrentDomain.GetAssemblies()
                .OrderByDescending(a => a.FullName)
                .Select(a => a.FullName)
                .ToList();

            // Detached first, so each context's call leaves the handler attached once.
            AppDomain.CurrentDomain.AssemblyResolve -= CurrentDomain_AssemblyResolve;
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);
        }

        private static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            var requestedAssembly = new AssemblyName(args.Name);
            Assembly assembly = null;
            
            // Unhooked during the retry, so a failing Load that raises AssemblyResolve again
            // cannot re-enter this handler recursively.
            AppDomain.CurrentDomain.AssemblyResolve -= CurrentDomain_AssemblyResolve;
            
            try
            {
                assembly = Assembly.Load(requestedAssembly.Name);
            }
            catch 
            {
            }

            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;

            // Stays null when the load throws, leaving the name unresolved.
            return assembly;
        }
    }
}
