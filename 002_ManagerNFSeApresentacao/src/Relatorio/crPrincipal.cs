// Stand-in for the Crystal Reports class generated from crPrincipal.rpt, the built-in NFS-e layout
// bound to dsDanfe. The CrystalReports stub renders no layout: its output lists dsDanfe's tables.
using CrystalDecisions.CrystalReports.Engine;

namespace ManagerNFSe.Apresentacao.Relatorio
{
    public class crPrincipal : ReportDocument
    {
        public override string ResourceName
        {
            get { return "crPrincipal.rpt"; }
            set { }
        }
    }
}
