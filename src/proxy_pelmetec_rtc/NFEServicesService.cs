#pragma warning disable 1591

namespace proxy_pelmetec_rtc {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("SharpDevelop", "5.1.0.5216-0e58df71")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="NFEServicesSoapBinding", Namespace="https://nfse-sis.cabofrio.rj.gov.br/ver20240921/webservices/NFEServices.jws")]
    public class NFEServicesService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        public NFEServicesService() {
            this.Url = "https://nfse-sis.cabofrio.rj.gov.br/ver20240921/webservices/NFEServices.jws";
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://DefaultNamespace", ResponseNamespace="https://nfse-sis.cabofrio.rj.gov.br/ver20240921/webservices/NFEServices.jws")]
        [return: System.Xml.Serialization.SoapElementAttribute("RecepcionarLoteRpsSincronoReturn")]
        public System.Object RecepcionarLoteRpsSincrono(string Nfsecabecmsg, string Nfsedadosmsg) {
            object[] results = this.Invoke("RecepcionarLoteRpsSincrono", new object[] {
                        Nfsecabecmsg,
                        Nfsedadosmsg});
            return ((System.Object)(results[0]));
        }
        
        public System.IAsyncResult BeginRecepcionarLoteRpsSincrono(string Nfsecabecmsg, string Nfsedadosmsg, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("RecepcionarLoteRpsSincrono", new object[] {
                        Nfsecabecmsg,
                        Nfsedadosmsg}, callback, asyncState);
        }
        
        public System.Object EndRecepcionarLoteRpsSincrono(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((System.Object)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://DefaultNamespace", ResponseNamespace="https://nfse-sis.cabofrio.rj.gov.br/ver20240921/webservices/NFEServices.jws")]
        [return: System.Xml.Serialization.SoapElementAttribute("ConsultarNfseServicoPrestadoReturn")]
        public System.Object ConsultarNfseServicoPrestado(string Nfsecabecmsg, string Nfsedadosmsg) {
            object[] results = this.Invoke("ConsultarNfseServicoPrestado", new object[] {
                        Nfsecabecmsg,
                        Nfsedadosmsg});
            return ((System.Object)(results[0]));
        }
        
        public System.IAsyncResult BeginConsultarNfseServicoPrestado(string Nfsecabecmsg, string Nfsedadosmsg, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ConsultarNfseServicoPrestado", new object[] {
                        Nfsecabecmsg,
                        Nfsedadosmsg}, callback, asyncState);
        }
        
        public System.Object EndConsultarNfseServicoPrestado(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((System.Object)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://DefaultNamespace", ResponseNamespace="https://nfse-sis.cabofrio.rj.gov.br/ver20240921/webservices/NFEServices.jws")]
        [return: System.Xml.Serialization.SoapElementAttribute("ConsultarNfsePorFaixaReturn")]
        public System.Object ConsultarNfsePorFaixa(string Nfsecabecmsg, string Nfsedadosmsg) {
            object[] results = this.Invoke("ConsultarNfsePorFaixa", new object[] {
                        Nfsecabecmsg,
                        Nfsedadosmsg});
            return ((System.Object)(results[0]));
        }
        
        public System.IAsyncResult BeginConsultarNfsePorFaixa(string Nfsecabecmsg, string Nfsedadosmsg, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ConsultarNfsePorFaixa", new object[] {
                        Nfsecabecmsg,
                        Nfsedadosmsg}, callback, asyncState);
        }
        
        public System.Object EndConsultarNfsePorFaixa(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((System.Object)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://DefaultNamespace", ResponseNamespace="https://nfse-sis.cabofrio.rj.gov.br/ver20240921/webservices/NFEServices.jws")]
        [return: System.Xml.Serialization.SoapElementAttribute("ConsultarNfsePorRpsReturn")]
        public System.Object ConsultarNfsePorRps(string Nfsecabecmsg, string Nfsedadosmsg) {
            object[] results = this.Invoke("ConsultarNfsePorRps", new object[] {
                        Nfsecabecmsg,
                        Nfsedadosmsg});
            return ((System.Object)(results[0]));
        }
        
        public System.IAsyncResult BeginConsultarNfsePorRps(string Nfsecabecmsg, string Nfsedadosmsg, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ConsultarNfsePorRps", new object[] {
                        Nfsecabecmsg,
                        Nfsedadosmsg}, callback, asyncState);
        }
        
        public System.Object EndConsultarNfsePorRps(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((System.Object)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://DefaultNamespace", ResponseNamespace="https://nfse-sis.cabofrio.rj.gov.br/ver20240921/webservices/NFEServices.jws")]
        [return: System.Xml.Serialization.SoapElementAttribute("ConsultarNfseServicoTomadoReturn")]
        public System.Object ConsultarNfseServicoTomado(string Nfsecabecmsg, string Nfsedadosmsg) {
            object[] results = this.Invoke("ConsultarNfseServicoTomado", new object[] {
                        Nfsecabecmsg,
                        Nfsedadosmsg});
            return ((System.Object)(results[0]));
        }
        
        public System.IAsyncResult BeginConsultarNfseServicoTomado(string Nfsecabecmsg, string Nfsedadosmsg, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ConsultarNfseServicoTomado", new object[] {
                        Nfsecabecmsg,
                        Nfsedadosmsg}, callback, asyncState);
        }
        
        public System.Object EndConsultarNfseServicoTomado(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((System.Object)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://DefaultNamespace", ResponseNamespace="https://nfse-sis.cabofrio.rj.gov.br/ver20240921/webservices/NFEServices.jws")]
        [return: System.Xml.Serialization.SoapElementAttribute("RecepcionarLoteRpsReturn")]
        public System.Object RecepcionarLoteRps(string Nfsecabecmsg, string Nfsedadosmsg) {
            object[] results = this.Invoke("RecepcionarLoteRps", new object[] {
                        Nfsecabecmsg,
                        Nfsedadosmsg});
            return ((System.Object)(results[0]));
        }
        
        public System.IAsyncResult BeginRecepcionarLoteRps(string Nfsecabecmsg, string Nfsedadosmsg, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("RecepcionarLoteRps", new object[] {
                        Nfsecabecmsg,
                        Nfsedadosmsg}, callback, asyncState);
        }
        
        public System.Object EndRecepcionarLoteRps(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((System.Object)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://DefaultNamespace", ResponseNamespace="https://nfse-sis.cabofrio.rj.gov.br/ver20240921/webservices/NFEServices.jws")]
        [return: System.Xml.Serialization.SoapElementAttribute("CancelarNfseReturn")]
        public System.Object CancelarNfse(string Nfsecabecmsg, string Nfsedadosmsg) {
            object[] results = this.Invoke("CancelarNfse", new object[] {
                        Nfsecabecmsg,
                        Nfsedadosmsg});
            return ((System.Object)(results[0]));
        }
        
        public System.IAsyncResult BeginCancelarNfse(string Nfsecabecmsg, string Nfsedadosmsg, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("CancelarNfse", new object[] {
                        Nfsecabecmsg,
                        Nfsedadosmsg}, callback, asyncState);
        }
        
        public System.Object EndCancelarNfse(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((System.Object)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://DefaultNamespace", ResponseNamespace="https://nfse-sis.cabofrio.rj.gov.br/ver20240921/webservices/NFEServices.jws")]
        [return: System.Xml.Serialization.SoapElementAttribute("AppChkReturn")]
        public string AppChk(string P1, string P2) {
            object[] results = this.Invoke("AppChk", new object[] {
                        P1,
                        P2});
            return ((string)(results[0]));
        }
        
        public System.IAsyncResult BeginAppChk(string P1, string P2, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("AppChk", new object[] {
                        P1,
                        P2}, callback, asyncState);
        }
        
        public string EndAppChk(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://DefaultNamespace", ResponseNamespace="https://nfse-sis.cabofrio.rj.gov.br/ver20240921/webservices/NFEServices.jws")]
        [return: System.Xml.Serialization.SoapElementAttribute("SasNfeSincDadosReturn")]
        public string SasNfeSincDados(string Arq) {
            object[] results = this.Invoke("SasNfeSincDados", new object[] {
                        Arq});
            return ((string)(results[0]));
        }
        
        public System.IAsyncResult BeginSasNfeSincDados(string Arq, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("SasNfeSincDados", new object[] {
                        Arq}, callback, asyncState);
        }
        
        public string EndSasNfeSincDados(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://DefaultNamespace", ResponseNamespace="https://nfse-sis.cabofrio.rj.gov.br/ver20240921/webservices/NFEServices.jws")]
        [return: System.Xml.Serialization.SoapElementAttribute("AppChkXmlReturn")]
        public string AppChkXml(string P1) {
            object[] results = this.Invoke("AppChkXml", new object[] {
                        P1});
            return ((string)(results[0]));
        }
        
        public System.IAsyncResult BeginAppChkXml(string P1, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("AppChkXml", new object[] {
                        P1}, callback, asyncState);
        }
        
        public string EndAppChkXml(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://DefaultNamespace", ResponseNamespace="https://nfse-sis.cabofrio.rj.gov.br/ver20240921/webservices/NFEServices.jws")]
        [return: System.Xml.Serialization.SoapElementAttribute("ConsultarLoteRpsReturn")]
        public System.Object ConsultarLoteRps(string Nfsecabecmsg, string Nfsedadosmsg) {
            object[] results = this.Invoke("ConsultarLoteRps", new object[] {
                        Nfsecabecmsg,
                        Nfsedadosmsg});
            return ((System.Object)(results[0]));
        }
        
        public System.IAsyncResult BeginConsultarLoteRps(string Nfsecabecmsg, string Nfsedadosmsg, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ConsultarLoteRps", new object[] {
                        Nfsecabecmsg,
                        Nfsedadosmsg}, callback, asyncState);
        }
        
        public System.Object EndConsultarLoteRps(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((System.Object)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://DefaultNamespace", ResponseNamespace="https://nfse-sis.cabofrio.rj.gov.br/ver20240921/webservices/NFEServices.jws")]
        [return: System.Xml.Serialization.SoapElementAttribute("GerarNfseReturn")]
        public System.Object GerarNfse(string Nfsecabecmsg, string Nfsedadosmsg) {
            object[] results = this.Invoke("GerarNfse", new object[] {
                        Nfsecabecmsg,
                        Nfsedadosmsg});
            return ((System.Object)(results[0]));
        }
        
        public System.IAsyncResult BeginGerarNfse(string Nfsecabecmsg, string Nfsedadosmsg, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GerarNfse", new object[] {
                        Nfsecabecmsg,
                        Nfsedadosmsg}, callback, asyncState);
        }
        
        public System.Object EndGerarNfse(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((System.Object)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://DefaultNamespace", ResponseNamespace="https://nfse-sis.cabofrio.rj.gov.br/ver20240921/webservices/NFEServices.jws")]
        [return: System.Xml.Serialization.SoapElementAttribute("SubstituirNfseReturn")]
        public System.Object SubstituirNfse(string Nfsecabecmsg, string Nfsedadosmsg) {
            object[] results = this.Invoke("SubstituirNfse", new object[] {
                        Nfsecabecmsg,
                        Nfsedadosmsg});
            return ((System.Object)(results[0]));
        }
        
        public System.IAsyncResult BeginSubstituirNfse(string Nfsecabecmsg, string Nfsedadosmsg, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("SubstituirNfse", new object[] {
                        Nfsecabecmsg,
                        Nfsedadosmsg}, callback, asyncState);
        }
        
        public System.Object EndSubstituirNfse(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((System.Object)(results[0]));
        }
    }
}

#pragma warning restore 1591
