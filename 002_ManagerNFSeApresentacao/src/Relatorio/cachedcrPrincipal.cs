/*
 * Wraps the crPrincipal report so the Crystal Reports engine can cache it through ICachedReport.
 * The engine calls CreateReport to build a fresh report, which carries this component's Site. The
 * caching settings are fixed: cacheable, no shared logon info, and the library's default timeout.
 * Their setters ignore assigned values.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using CrystalDecisions.ReportSource;
using CrystalDecisions.Shared;

namespace ManagerNFSe.Apresentacao.Relatorio
{
    [ToolboxBitmap(typeof(ExportOptions), "report.bmp")]
    public class CachedcrPrincipal : Component, ICachedReport
    {
        public CachedcrPrincipal()
        {
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual bool IsCacheable
        {
            get
            {
                return true;
            }
            // Assignments are discarded, so IsCacheable always reads true.
            set { }
    
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        
        public virtual bool ShareDBLogonInfo
        {
            get
            {
                return false;
            }
            set { }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        
        public virtual TimeSpan CacheTimeOut
        {
            get
            {
                return CachedReportConstants.DEFAULT_TIMEOUT;
            }
            set { }
        }


        public virtual CrystalDecisions.CrystalReports.Engine.ReportDocument CreateReport()
        {
		    crPrincipal rpt = new  crPrincipal();
            // The new report gets this component's Site, so it sits in the same container.
            rpt.Site = this.Site;

            return rpt;
        }
        
        public virtual string GetCustomizedCacheKey(RequestContext request)
        {
            // Returning null supplies no customized cache key.
            return null;
        }
    }
}
