/*
 * Copies the rows belonging to one invoice id from a source typed DataSet (dsDanfeClone) into the
 * matching tables of a target DataSet (dsNota), one static method per table. Each method compares
 * the int id, converted to text, against the string IdNotaFiscal column. For single-row tables,
 * only the first match is copied. GerarTabelaServico also fills Valores and Itens. A caller
 * therefore gets all three service tables with one call.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ManagerNFSe.Apresentacao.Relatorio
{
    public class DsNotaFiscal
    {
        /// <summary>
        /// With idNotaFiscal 42, rows whose IdNotaFiscal is "42" match. If nothing matches,
        /// dsNota.NotaFiscal is left unchanged.
        /// </summary>
        public static void GerarTabelaNotaFiscal(dsDanfe dsNota, dsDanfe dsDanfeClone, int idNotaFiscal)
        {
            // The new row is created up front but is added only if a match exists. Otherwise it is
            // dropped without ever joining the table.
            System.Data.DataRow objRelatorio = dsNota.NotaFiscal.NewRow();

            IEnumerable<dsDanfe.NotaFiscalRow> drTempNotaFiscal = dsDanfeClone.NotaFiscal.Where(x => x.IdNotaFiscal == idNotaFiscal.ToString());

            if (drTempNotaFiscal.Count() > 0)
            {
                // ItemArray copies the values by position. This works because both sets are
                // dsDanfe and share the same column order.
                objRelatorio.ItemArray = drTempNotaFiscal.First().ItemArray;
                dsNota.NotaFiscal.Rows.Add(objRelatorio);
            }
        }

        /// <summary>
        /// Fills IdentificacaoNF using the same first-match copy as GerarTabelaNotaFiscal.
        /// </summary>
        public static void GerarTabelaIdentificador(dsDanfe dsNota, dsDanfe dsDanfeClone, int idNotaFiscal)
        {
            System.Data.DataRow objRelatorio = dsNota.IdentificacaoNF.NewRow();

            IEnumerable<dsDanfe.IdentificacaoNFRow> drTempNotaFiscal = dsDanfeClone.IdentificacaoNF.Where(x => x.IdNotaFiscal == idNotaFiscal.ToString());

            // Where is lazy, so Count() and First() each run the filter over the source table
            // again.
            if (drTempNotaFiscal.Count() > 0)
            {
                objRelatorio.ItemArray = drTempNotaFiscal.First().ItemArray;
                dsNota.IdentificacaoNF.Rows.Add(objRelatorio);
            }
        }

        /// <summary>
        /// Copies at most one Tomador row for the invoice.
        /// </summary>
        public static void GerarTabelaTomador(dsDanfe dsNota, dsDanfe dsDanfeClone, int idNotaFiscal)
        {
            System.Data.DataRow objRelatorio = dsNota.Tomador.NewRow();

            IEnumerable<dsDanfe.TomadorRow> drTempTomador = dsDanfeClone.Tomador.Where(x => x.IdNotaFiscal == idNotaFiscal.ToString());

            if (drTempTomador.Count() > 0)
            {
                objRelatorio.ItemArray = drTempTomador.First().ItemArray;
                dsNota.Tomador.Rows.Add(objRelatorio);
            }
        }

        /// <summary>
        /// Copies at most one Prestador row for the invoice.
        /// </summary>
        public static void GerarTabelaPrestador(dsDanfe dsNota, dsDanfe dsDanfeClone, int idNotaFiscal)
        {
            System.Data.DataRow objRelatorio = dsNota.Prestador.NewRow();

            IEnumerable<dsDanfe.PrestadorRow> drTempPrestador = dsDanfeClone.Prestador.Where(x => x.IdNotaFiscal == idNotaFiscal.ToString());

            if (drTempPrestador.Count() > 0)
            {
                objRelatorio.ItemArray = drTempPrestador.First().ItemArray;
                dsNota.Prestador.Rows.Add(objRelatorio);
            }
        }

        /// <summary>
        /// Copies the Servico row, then always runs the Valores and Itens copies, even when no
        /// Servico row matched.
        /// </summary>
        public static void GerarTabelaServico(dsDanfe dsNota, dsDanfe dsDanfeClone, int idNotaFiscal)
        {
            System.Data.DataRow objRelatorio = dsNota.Servico.NewRow();

            IEnumerable<dsDanfe.ServicoRow> drTempServico = dsDanfeClone.Servico.Where(x => x.IdNotaFiscal == idNotaFiscal.ToString());

            if (drTempServico.Count() > 0)
            {
                objRelatorio.ItemArray = drTempServico.First().ItemArray;
                dsNota.Servico.Rows.Add(objRelatorio);
            }

            // Calling GerarTabelaValoreServico or GerarTabelaItens again separately would add the
            // same rows a second time.
            GerarTabelaValoreServico(dsNota, dsDanfeClone, idNotaFiscal);
            GerarTabelaItens(dsNota, dsDanfeClone, idNotaFiscal);
        }

        public static void GerarTabelaItens(dsDanfe dsNota, dsDanfe dsDanfeClone, int idNotaFiscal)
        {           
            // Unlike the other tables, every matching item is copied, keeping the source order,
            // and each gets its own new row.
            IEnumerable<dsDanfe.ItensRow> drTempValoreServico = dsDanfeClone.Itens.Where(x => x.IdNotaFiscal == idNotaFiscal.ToString());

            foreach (dsDanfe.ItensRow drItens in drTempValoreServico)
            {
                System.Data.DataRow objRelatorio = dsNota.Itens.NewRow();
                objRelatorio.ItemArray = drItens.ItemArray;
                dsNota.Itens.Rows.Add(objRelatorio);
            }
        }

        /// <summary>
        /// Copies at most one Valores row for the invoice.
        /// </summary>
        public static void GerarTabelaValoreServico(dsDanfe dsNota, dsDanfe dsDanfeClone, int idNotaFiscal)
        {
            System.Data.DataRow objRelatorio = dsNota.Valores.NewRow();

            IEnumerable<dsDanfe.ValoresRow> drTempValoreServico = dsDanfeClone.Valores.Where(x => x.IdNotaFiscal == idNotaFiscal.ToString());

            if (drTempValoreServico.Count() > 0)
            {
                objRelatorio.ItemArray = drTempValoreServico.First().ItemArray;
                dsNota.Valores.Rows.Add(objRelatorio);
            }
        }
    }
}
