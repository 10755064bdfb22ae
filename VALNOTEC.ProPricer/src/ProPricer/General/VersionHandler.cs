/*
 * Reports the version number of the assembly that contains this code.
 */
using System;
using System.Reflection;

namespace VALNOTEC.ProPricer.General
{
   internal class VersionHandler
    {
        public static Version CurrentVersion
        {
            get { return Assembly.GetExecutingAssembly().GetName().Version; }
        }
    }
}
