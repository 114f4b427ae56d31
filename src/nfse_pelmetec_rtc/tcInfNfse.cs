#pragma warning disable 1591

namespace nfse_pelmetec_rtc {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.abrasf.org.br/nfse.xsd")]
    public partial class tcInfNfse {
        
        public string Numero;
        
        public string CodigoVerificacao;
        
        public System.DateTime DataEmissao;
        
        public tcValoresNfse ValoresNfse;
        
        public decimal ValorCredito;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ValorCreditoSpecified;
        
        public tcDadosPrestador PrestadorServico;
        
        public tcIdentificacaoOrgaoGerador OrgaoGerador;
        
        public tcDeclaracaoPrestacaoServico DeclaracaoPrestacaoServico;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Id;
    }
}

#pragma warning restore 1591
