namespace ManagerNFSe.Sefaz.Ginfes.WebService {
    using System;
    using System.Web.Services;
    using System.Diagnostics;
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.2612.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="ServiceGinfesImplServiceSoapBinding", Namespace="http://webservice.ws.nfs.positivo.com.br/")]
    public partial class ServiceGinfesImplService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.2612.0")]
        public ServiceGinfesImplService() {
            this.Url = "https://homologacao.ginfes.com.br/ServiceGinfesImpl";
        }
        
        /// <remarks/>
        [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.2612.0")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("CancelarNfse", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string CancelarNfse([System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.ginfes.com.br/tipos")] string Mensagem) {
            object[] results = this.Invoke("CancelarNfse", new object[] {
                        Mensagem});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginCancelarNfse(string Mensagem, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("CancelarNfse", new object[] {
                        Mensagem}, callback, asyncState);
        }
        
        /// <remarks/>
        public string EndCancelarNfse(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.2612.0")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("CancelarNfseV3", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string CancelarNfseV3(string cabecalho, string xml) {
            object[] results = this.Invoke("CancelarNfseV3", new object[] {
                        cabecalho,
                        xml});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginCancelarNfseV3(string cabecalho, string xml, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("CancelarNfseV3", new object[] {
                        cabecalho,
                        xml}, callback, asyncState);
        }
        
        /// <remarks/>
        public string EndCancelarNfseV3(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.2612.0")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("ConsultarLoteRps", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string ConsultarLoteRps([System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.ginfes.com.br/tipos")] string Mensagem) {
            object[] results = this.Invoke("ConsultarLoteRps", new object[] {
                        Mensagem});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginConsultarLoteRps(string Mensagem, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ConsultarLoteRps", new object[] {
                        Mensagem}, callback, asyncState);
        }
        
        /// <remarks/>
        public string EndConsultarLoteRps(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.2612.0")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("ConsultarLoteRpsV3", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string ConsultarLoteRpsV3(string cabecalho, string xml) {
            object[] results = this.Invoke("ConsultarLoteRpsV3", new object[] {
                        cabecalho,
                        xml});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginConsultarLoteRpsV3(string cabecalho, string xml, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ConsultarLoteRpsV3", new object[] {
                        cabecalho,
                        xml}, callback, asyncState);
        }
        
        /// <remarks/>
        public string EndConsultarLoteRpsV3(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.2612.0")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("ConsultarNfse", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string ConsultarNfse([System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.ginfes.com.br/tipos")] string Mensagem) {
            object[] results = this.Invoke("ConsultarNfse", new object[] {
                        Mensagem});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginConsultarNfse(string Mensagem, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ConsultarNfse", new object[] {
                        Mensagem}, callback, asyncState);
        }
        
        /// <remarks/>
        public string EndConsultarNfse(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.2612.0")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("ConsultarNfsePorRps", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string ConsultarNfsePorRps([System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.ginfes.com.br/tipos")] string Mensagem) {
            object[] results = this.Invoke("ConsultarNfsePorRps", new object[] {
                        Mensagem});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginConsultarNfsePorRps(string Mensagem, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ConsultarNfsePorRps", new object[] {
                        Mensagem}, callback, asyncState);
        }
        
        /// <remarks/>
        public string EndConsultarNfsePorRps(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.2612.0")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("ConsultarNfsePorRpsV3", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string ConsultarNfsePorRpsV3(string cabecalho, string xml) {
            object[] results = this.Invoke("ConsultarNfsePorRpsV3", new object[] {
                        cabecalho,
                        xml});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginConsultarNfsePorRpsV3(string cabecalho, string xml, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ConsultarNfsePorRpsV3", new object[] {
                        cabecalho,
                        xml}, callback, asyncState);
        }
        
        /// <remarks/>
        public string EndConsultarNfsePorRpsV3(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.2612.0")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("ConsultarNfseV3", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string ConsultarNfseV3(string cabecalho, string xml) {
            object[] results = this.Invoke("ConsultarNfseV3", new object[] {
                        cabecalho,
                        xml});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginConsultarNfseV3(string cabecalho, string xml, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ConsultarNfseV3", new object[] {
                        cabecalho,
                        xml}, callback, asyncState);
        }
        
        /// <remarks/>
        public string EndConsultarNfseV3(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.2612.0")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("RecepcionarLoteRps", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string RecepcionarLoteRps([System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.ginfes.com.br/tipos")] string Mensagem) {
            object[] results = this.Invoke("RecepcionarLoteRps", new object[] {
                        Mensagem});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginRecepcionarLoteRps(string Mensagem, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("RecepcionarLoteRps", new object[] {
                        Mensagem}, callback, asyncState);
        }
        
        /// <remarks/>
        public string EndRecepcionarLoteRps(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.2612.0")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("RecepcionarLoteRpsV3", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string RecepcionarLoteRpsV3(string cabecalho, string xml) {
            object[] results = this.Invoke("RecepcionarLoteRpsV3", new object[] {
                        cabecalho,
                        xml});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginRecepcionarLoteRpsV3(string cabecalho, string xml, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("RecepcionarLoteRpsV3", new object[] {
                        cabecalho,
                        xml}, callback, asyncState);
        }
        
        /// <remarks/>
        public string EndRecepcionarLoteRpsV3(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.2612.0")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("ConsultarSituacaoLoteRps", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string ConsultarSituacaoLoteRps([System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.ginfes.com.br/tipos")] string Mensagem) {
            object[] results = this.Invoke("ConsultarSituacaoLoteRps", new object[] {
                        Mensagem});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginConsultarSituacaoLoteRps(string Mensagem, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ConsultarSituacaoLoteRps", new object[] {
                        Mensagem}, callback, asyncState);
        }
        
        /// <remarks/>
        public string EndConsultarSituacaoLoteRps(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.2612.0")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("ConsultarSituacaoLoteRpsV3", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string ConsultarSituacaoLoteRpsV3(string cabecalho, string xml) {
            object[] results = this.Invoke("ConsultarSituacaoLoteRpsV3", new object[] {
                        cabecalho,
                        xml});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginConsultarSituacaoLoteRpsV3(string cabecalho, string xml, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ConsultarSituacaoLoteRpsV3", new object[] {
                        cabecalho,
                        xml}, callback, asyncState);
        }
        
        /// <remarks/>
        public string EndConsultarSituacaoLoteRpsV3(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2558.0")]
    public delegate void CancelarNfseCompletedEventHandler(object sender, CancelarNfseCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2558.0")]
    public delegate void CancelarNfseV3CompletedEventHandler(object sender, CancelarNfseV3CompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2558.0")]
    public delegate void ConsultarLoteRpsCompletedEventHandler(object sender, ConsultarLoteRpsCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2558.0")]
    public delegate void ConsultarLoteRpsV3CompletedEventHandler(object sender, ConsultarLoteRpsV3CompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2558.0")]
    public delegate void ConsultarNfseCompletedEventHandler(object sender, ConsultarNfseCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2558.0")]
    public delegate void ConsultarNfsePorRpsCompletedEventHandler(object sender, ConsultarNfsePorRpsCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2558.0")]
    public delegate void ConsultarNfsePorRpsV3CompletedEventHandler(object sender, ConsultarNfsePorRpsV3CompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2558.0")]
    public delegate void ConsultarNfseV3CompletedEventHandler(object sender, ConsultarNfseV3CompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2558.0")]
    public delegate void ConsultarSituacaoLoteRpsCompletedEventHandler(object sender, ConsultarSituacaoLoteRpsCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2558.0")]
    public delegate void ConsultarSituacaoLoteRpsV3CompletedEventHandler(object sender, ConsultarSituacaoLoteRpsV3CompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2558.0")]
    public delegate void RecepcionarLoteRpsCompletedEventHandler(object sender, RecepcionarLoteRpsCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2558.0")]
    public delegate void RecepcionarLoteRpsV3CompletedEventHandler(object sender, RecepcionarLoteRpsV3CompletedEventArgs e);
}
