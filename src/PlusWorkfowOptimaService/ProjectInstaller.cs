/*
 * Installer for the Windows service that lets command-line parameters ServiceName and DisplayName
 * override the designer defaults.
 */
using System.Collections.Generic;
using System.Configuration.Install;
using System.ComponentModel;

namespace PlusWorkfowOptimaService
{
    [RunInstaller(true)]
    public partial class ProjectInstaller : System.Configuration.Install.Installer
    {
        public ProjectInstaller()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Overrides are applied before base.Install so the service registers under the given name.
        /// </summary>
        public override void Install(System.Collections.IDictionary stateSaver)
        {
            // Zachowanie instalatora, gdy użytkownik określił nazwę usługi wierszu poleceń
            if (Context.Parameters.ContainsKey("ServiceName"))
            {
                string serviceName = Context.Parameters["ServiceName"];
                this.serviceInstaller1.ServiceName = serviceName;
            }
            if (Context.Parameters.ContainsKey("DisplayName"))
            {
                string displayName = Context.Parameters["DisplayName"];
                this.serviceInstaller1.DisplayName = displayName;
            }

            base.Install(stateSaver);
        }

        /// <summary>
        /// Uninstall applies the same overrides so it targets the same name given at install.
        /// </summary>
        public override void Uninstall(System.Collections.IDictionary savedState)
        {
            // Zachowanie instalatora, gdy użytkownik określił nazwę usługi wierszu poleceń
            if (Context.Parameters.ContainsKey("ServiceName"))
            {
                string serviceName = Context.Parameters["ServiceName"];
                this.serviceInstaller1.ServiceName = serviceName;
            }
            if (Context.Parameters.ContainsKey("DisplayName"))
            {
                string displayName = Context.Parameters["DisplayName"];
                this.serviceInstaller1.DisplayName = displayName;
            }
            base.Uninstall(savedState);
        }
    }
}
