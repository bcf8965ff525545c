/*
 * The licence engine model the entry assembly names with [assembly: AssemblyEMRegSysVersion(...)].
 * Model 4 is served by RegSys4, every other model (or no attribute) by RegSys, as NotifierChecker
 * does with the model it is given.
 */
using System;
using System.Reflection;
using Ralbevel.ApplicationUtils;
using Ralbevel.Registration.RegSys;
using Ralbevel.Registration.RegSys4;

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

        /// <summary>
        /// The licence state the model's engine reports: FULLVERSION, DEMOLICENSE (a running demo or
        /// trial) or NOT_REGISTERED. Throws when the engine cannot be created.
        /// </summary>
        public static string LicenseState
        {
            get { return IsVersion4 ? RegistrationState(RegSys4.Instance.AppState) : RegistrationState(RegSys.Instance.RegState); }
        }

        private static string RegistrationState(RegSys.RegStates state)
        {
            if (state == RegSys.RegStates.REGISTERED)
            {
                return "FULLVERSION";
            }

            return state == RegSys.RegStates.REGISTEREDDEMO || state == RegSys.RegStates.FREEDEMO ? "DEMOLICENSE" : "NOT_REGISTERED";
        }

        private static string RegistrationState(RegSys4.ApplicationState state)
        {
            // Each running state has an odd number and is followed by its expired twin; the demo and
            // trial states come before FULL. A pure feature licence holds no licence for the
            // application itself.
            if ((int)state % 2 == 0 || state == RegSys4.ApplicationState.PURE_FEATURE)
            {
                return "NOT_REGISTERED";
            }

            return state < RegSys4.ApplicationState.FULL ? "DEMOLICENSE" : "FULLVERSION";
        }
    }
}
