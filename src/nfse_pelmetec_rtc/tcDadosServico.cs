#pragma warning disable 1591

namespace nfse_pelmetec_rtc {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.abrasf.org.br/nfse.xsd")]
    public partial class tcDadosServico {
        
        public tcValoresDeclaracaoServico Valores;
        
        public sbyte IssRetido;
        
        public sbyte ResponsavelRetencao;
        
        public string ItemListaServico;
        
        public string CodigoCnae;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CodigoCnaeSpecified;
        
        public string CodigoTributacaoMunicipio;
        
        public string Discriminacao;
        
        public int CodigoMunicipio;
        
        public string CodigoPais;
        
        public sbyte ExigibilidadeISS;
        
        public int MunicipioIncidencia;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MunicipioIncidenciaSpecified;
        
        public string NumeroProcesso;
        
        public string cNBS;
        
        public string CST;
        
        public string cClassTrib;
        
        public string cIndOp;
        
        public string nBM;
    }
}

#pragma warning restore 1591
