/*
 * MainViewModel's access to the licence parts of SyreFen: the registration dialog, the licence
 * check, the upgrade notifier and the update dialog, with the demo days the entry assembly names
 * and the licence engine of its model (RegSys, or RegSys4 for model 4). It is a class in TorsaVan
 * because SyreFen holds a namespace of the same name.
 */
using System;
using System.Windows;
using Ralbevel.ApplicationAssembly;
using Ralbevel.ApplicationUtils;
using UpdateLibrary.Notifiers;

namespace TorsaVan
{
    internal class SyreFenAssembly
    {
        private readonly Window owner;
        private readonly int demoDays;
        private readonly int trialDays;

        public SyreFenAssembly(Window owner)
        {
            this.owner = owner;
            this.demoDays = ((AssemblyEMRegSysFreeDemoDays)Attribute.GetCustomAttribute(typeof(App).Assembly, typeof(AssemblyEMRegSysFreeDemoDays))).EMRegSysFreeDemoDays;
            this.trialDays = ((AssemblyEMRegSysRegisteredDemoDays)Attribute.GetCustomAttribute(typeof(App).Assembly, typeof(AssemblyEMRegSysRegisteredDemoDays))).EMRegSysRegisteredDemoDays;
        }

        public void ShowRegistrationDialog()
        {
            new EMRegistrationDialog(this.owner, this.demoDays, this.trialDays).ShowDialog();
        }

        /// <summary>
        /// True for a running demo or a licence. Otherwise the registration dialog is shown, which
        /// cannot be closed, and only its start buttons (offered for the state the engine then
        /// reports) go on. A state that cannot be read, as without the engine, counts as none.
        /// </summary>
        public bool CheckRegistration()
        {
            bool running = false;
            try
            {
                running = RegSysModel.LicenseState != "NOT_REGISTERED";
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.Message);
            }
            return running || new EMRegistrationDialog(this.owner, this.demoDays, this.trialDays, closeAble: false).ShowDialog() == true;
        }

        public void CheckUpgradeNotifier()
        {
            NotifierChecker notifier = (NotifierChecker)NotifierChecker.Instance;
            notifier.Initialize(this.demoDays, this.trialDays, RegSysModel.Current);
            notifier.CheckUpgradeNotifier();
        }

        /// <summary>
        /// The update dialog asks the engine for the newest version in the background; when the user
        /// updates, it starts the installer and ends the program itself, so nothing is left to close.
        /// </summary>
        public bool CheckUpdateAsync()
        {
            new EMUpdateDialog(this.owner, this.demoDays, this.trialDays).ShowDialog();
            return false;
        }
    }
}
