// Stand-in for ClickOnce's System.Deployment.Application, missing from mono (its System.Deployment
// is empty). Nothing deploys the program through ClickOnce here, so it is never network deployed.
using System;

namespace System.Deployment.Application
{
    public class ApplicationDeployment
    {
        private ApplicationDeployment()
        {
        }

        public static bool IsNetworkDeployed
        {
            get { return false; }
        }

        /// <summary>
        /// Throws, as when the application was not network deployed; check IsNetworkDeployed first.
        /// </summary>
        public static ApplicationDeployment CurrentDeployment
        {
            get { throw new InvalidDeploymentException("Application identity is not set: the application was not deployed with ClickOnce."); }
        }

        public Version CurrentVersion { get; private set; }
    }

    public class InvalidDeploymentException : SystemException
    {
        public InvalidDeploymentException(string message)
            : base(message)
        {
        }
    }
}
