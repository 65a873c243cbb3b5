/*
 * Marked for installer discovery, so installing the assembly registers the designer-built service
 * installers.
 */
using System.ComponentModel;
using System.Configuration.Install;

namespace TellaNix
{
    [RunInstaller(true)]
    public partial class ProjectInstaller : Installer
    {
        public ProjectInstaller()
        {
            InitializeComponent();
        }
    }
}
