/*
 * The licence engine model the entry assembly names with [assembly: AssemblyEMRegSysVersion(...)].
 * Model 4 is served by RegSys4, every other model (or no attribute) by RegSys, as NotifierChecker
 * does with the model it is given.
 */
using System;
using System.Reflection;
using Ralbevel.ApplicationUtils;

namespace Ralbevel.ApplicationAssembly
{
    public static class RegSysModel
    {
        public static EMREGSYSMODEL Current
        {
            get
            {
                Assembly entry = Assembly.GetEntryAssembly();
                var attribute = entry == null ? null : (AssemblyEMRegSysVersionAttribute)Attribute.GetCustomAttribute(entry, typeof(AssemblyEMRegSysVersionAttribute));
                return attribute == null ? EMREGSYSMODEL.EMRegSysModelUnkown : attribute.EMRegSysVersion;
            }
        }

        public static bool IsVersion4
        {
            get { return Current == EMREGSYSMODEL.EMRegSysModelVersion4; }
        }
    }
}
