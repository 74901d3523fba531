namespace TELLERA.Customer.ValderaWSProxy
{
    /// <summary>
    /// SOAP client of the VALDERA controller's query service (SinkMessaging.WCF.IQueryVALDERA over
    /// BasicHttpBinding, default contract namespace).
    /// </summary>
    [System.Web.Services.WebServiceBindingAttribute(Name = "BasicHttpBinding_IQueryVALDERA", Namespace = "http://tempuri.org/")]
    public class BasicHttpBinding_IQueryVALDERA : System.Web.Services.Protocols.SoapHttpClientProtocol
    {
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/IQueryVALDERA/GetReplicationScopeKey", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute(IsNullable = true)]
        public string GetReplicationScopeKey()
        {
            object[] results = this.Invoke("GetReplicationScopeKey", new object[0]);
            return (string)results[0];
        }
    }
}
