/*
 * Sends the invoice to the customer over SMTP, attaching the XML, the PDF and any slip PDFs, and
 * offers a test send to the sender's own address. Both methods decrypt the email settings before
 * reading the credentials. Both wrap any failure in an ApplicationException that carries the inner
 * message. Recipients come from the processor when one is given, and otherwise from the invoice's
 * address field.
 */
using System;
using System.Net;
using System.Net.Mail;
using System.Net.Mime;
using ManagerNFSe.Repositorio.Engine;
using ManagerNFSe.Modelo.Dto;

namespace ManagerNFSe.Repositorio.Ixvinia2003
{
    public class EnvioEmail
    {
        /// <summary>
        /// Each send reads the processor it was given from a local of the same name, so
        /// concurrent sends do not share this field.
        /// </summary>
        private static IProcessadorRps processadorRps = null;

        /// <summary>
        /// Returns without sending when the invoice has no customer address, even if a processor
        /// could supply contacts. This check runs before the settings are decrypted.
        /// </summary>
        public static void EnviarEmail(Modelo.Dto.Impressao.Email configEmail, EstruturaArquivoDto nota, String nomeRemetente, IProcessadorRps _processadorRps)
        {
            Attachment anexoXmlnota = null;
            Attachment anexoPdf = null;

            var processadorRps = _processadorRps;
            MailMessage mensagemSender = null;

            try
            {
                if (String.IsNullOrEmpty(nota.EmailTomador))
                    return;

                // Runs before Usuario and Senha are read for the SMTP credentials.
                configEmail.Descriptografar();

                var smtp = new SmtpClient(configEmail.ServidorSmtp)
                {
                    Credentials = new NetworkCredential(configEmail.Usuario, configEmail.Senha)
                };

                // Port and SSL are applied only when a port is set. With Porta at 0 or below, the
                // client keeps its default port and SSL stays off, whatever UsarSsl says.
                if (configEmail.Porta > 0)
                {
                    smtp.Port = configEmail.Porta;
                    smtp.EnableSsl = configEmail.UsarSsl;
                }

                var mailFrom = new MailAddress(configEmail.EmailRemetente, nomeRemetente);
                String[] emailsTomadorList;
                // Without a processor, the addresses come from the invoice field split on ';'. An
                // empty entry, such as a trailing ';', is skipped below.
                if (processadorRps == null)
                {
                    emailsTomadorList = nota.EmailTomador.Split(';');
                }
                else
                {
                    emailsTomadorList = processadorRps.ObterContatosCliente(nota);
                }

                mensagemSender = new MailMessage
                {
                    From = mailFrom
                };

                // The first non-blank address becomes To and the rest go to CC. For example,
                // "a@x;;b@y" gives To a@x and CC b@y. An address that is not valid makes
                // MailAddress throw, and the send is abandoned.
                var cont = 0;
                foreach (var emailTomador in emailsTomadorList)
                {
                    if (String.IsNullOrWhiteSpace(emailTomador))
                        continue;
                    cont++;
                    if (cont == 1)
                        mensagemSender.To.Add(new MailAddress(emailTomador));
                    else
                        mensagemSender.CC.Add(new MailAddress(emailTomador));
                }

                mensagemSender.Subject = String.Format("Nota Fiscal de Serviço Eletrônica NFS-e Numero {0} de {1}",
                    nota.NumeroSite, DateTime.Now.ToString("dd/MM/yyyy"));

                // The sender's own address gets a blind copy when CopiaEmitente is set.
                if (configEmail.CopiaEmitente)
                {
                    MailAddress mailBCC = new MailAddress(configEmail.EmailRemetente);
                    mensagemSender.Bcc.Add(mailBCC);
                }

                String corpoEmail = String.Empty;

                // An empty configured body is replaced by a default text that ends, after a blank
                // line, with nomeRemetente.
                if (configEmail.CorpoEmail.ToString() == String.Empty)
                {
                    // corpo de email padrão
                    corpoEmail += String.Format("{0}{1}{2}{3}",
                                                "Segue em anexo os arquivos(s) da nota fiscal de serviço.",
                                                Environment.NewLine, Environment.NewLine,
                                                nomeRemetente);
                }
                else if (configEmail.CorpoEmail.Contains("\n") || configEmail.CorpoEmail.Contains("\r"))
                {
                    // Normalises line breaks: "\r\n" and "\n" are first turned into "\r", then every
                    // "\r" becomes NewLine.
                    corpoEmail += configEmail.CorpoEmail.Replace("\r\n", "\r").Replace("\n", "\r").Replace("\r", Environment.NewLine);
                }
                else
                    corpoEmail += configEmail.CorpoEmail;

                mensagemSender.Body = corpoEmail;

                // The XML attachment is named NF followed by the site number; the PDF below uses
                // the same name with its own media type.
                if (!String.IsNullOrEmpty(nota.NomeArquivoXml))
                {
                    var contentTypeXml = new ContentType { MediaType = "text/xml", Name = String.Format("NF{0}", nota.NumeroSite) };
                    anexoXmlnota = new Attachment(nota.NomeArquivoXml, contentTypeXml);
                    mensagemSender.Attachments.Add(anexoXmlnota);
                }

                if (!String.IsNullOrEmpty(nota.NomeArquivoPdf))
                {
                    var contentTypePdf = new ContentType { MediaType = "application/pdf", Name = String.Format("NF{0}", nota.NumeroSite) };
                    anexoPdf = new Attachment(nota.NomeArquivoPdf, contentTypePdf);
                    mensagemSender.Attachments.Add(anexoPdf);
                }

                // Slip attachments are numbered from 1, counting only non-empty paths, so they
                // become BOLETO_1, BOLETO_2 and so on. NomeArquivoPdfBoleto must not be null for
                // this loop.
                int cnt = 1;
                foreach (var arquivoBoletoPdf in nota.NomeArquivoPdfBoleto)
                {
                    if (!String.IsNullOrEmpty(arquivoBoletoPdf))
                    {
                        var contentTypePdf = new ContentType { MediaType = "application/pdf", Name = String.Format("BOLETO_{0}", cnt) };
                        // anexoPdf is reused here, so after the loop it refers to the last slip
                        // rather than the main PDF.
                        anexoPdf = new Attachment(arquivoBoletoPdf, contentTypePdf);
                        mensagemSender.Attachments.Add(anexoPdf);
                        cnt++;
                    }
                }

                smtp.Send(mensagemSender);
                // Disposing the message releases its attached files.
                mensagemSender.Dispose();
            }
            catch (Exception exc)
            {
                // The message is disposed with every attachment it holds.
                mensagemSender?.Dispose();
                // anexoPdf refers to whichever PDF attachment was created last, either the main
                // PDF or a slip.
                if (anexoPdf != null)
                    anexoPdf.Dispose();

                if (anexoXmlnota != null)
                    anexoXmlnota.Dispose();

                // The wrapped message ends with a note that handling continues, but the exception
                // is still thrown to the caller.
                throw new ApplicationException(String.Format("Erro ao enviar email: {0}{1}{2}{3}{4}",
                        exc.Message,
                        Environment.NewLine,
                        exc.InnerException != null ? exc.InnerException.Message : String.Empty,
                        Environment.NewLine,
                        "Processo de tratamento continuará normalmente"));
            }
        }


        /// <summary>
        /// Sends a fixed test message from the sender to itself and returns true. A failure throws
        /// ApplicationException instead of returning false.
        /// </summary>
        public static Boolean TestarEnvioEmail(Modelo.Dto.Impressao.Email configEmail)
        {
            try
            {
                configEmail.Descriptografar();

                var smtp = new SmtpClient(configEmail.ServidorSmtp)
                {
                    Credentials = new NetworkCredential(configEmail.Usuario, configEmail.Senha)
                };

                if (configEmail.Porta > 0)
                {
                    smtp.Port = configEmail.Porta;
                    smtp.EnableSsl = configEmail.UsarSsl;
                }

                var mailFrom = new MailAddress(configEmail.EmailRemetente, "Teste Email");

                var mensagem = new MailMessage(mailFrom, mailFrom)
                {
                    Subject = String.Format("Teste Envio de Email ManagerNFse(Ixvinia)"),
                    Body = "Teste de envio de email pelo programa ManagerNFse (Ixvinia).",
                };

                // With CopiaEmitente set, the same address is also added as CC, whereas
                // EnviarEmail uses BCC.
                if (configEmail.CopiaEmitente)
                {
                    mensagem.CC.Add(mailFrom);
                }

                smtp.Send(mensagem);

                return true;
            }
            catch (Exception exc)
            {
                throw new ApplicationException(String.Format("Erro ao enviar email: {0}{1}{2}",
                        exc.Message,
                        Environment.NewLine,
                        exc.InnerException != null ? exc.InnerException.Message : String.Empty));
            }
        }
    }
}
