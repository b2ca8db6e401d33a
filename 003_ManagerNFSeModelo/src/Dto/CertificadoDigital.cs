using System.Security.Cryptography.X509Certificates;

namespace ManagerNFSe.Modelo.Dto
{
    /// <summary>
    /// Finds the A1 certificate in the current user's personal store.
    /// </summary>
    public class CertificadoDigital
    {
        /// <summary>
        /// The first certificate whose subject contains the name, or null when there is none.
        /// </summary>
        public X509Certificate2 BuscarCertificado(string nome)
        {
            if (string.IsNullOrEmpty(nome)) return null;

            var store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            try
            {
                store.Open(OpenFlags.ReadOnly | OpenFlags.OpenExistingOnly);
                var certificados = store.Certificates.Find(X509FindType.FindBySubjectName, nome, false);
                return certificados.Count > 0 ? certificados[0] : null;
            }
            catch (System.Security.Cryptography.CryptographicException)
            {
                return null;
            }
            finally
            {
                store.Close();
            }
        }
    }
}
