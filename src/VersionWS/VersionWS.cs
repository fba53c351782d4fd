/*
 * SOAP client for the version service: the constructor picks the endpoint from the application
 * setting keyed by the class's full name, or else the built-in address, and GetLastestVersion
 * sends a request without parameters and returns the first entry of the response as a string.
 */
namespace Arkanoid.VersionWS {
	using System.Diagnostics;
	using System.Xml.Serialization;
	using System;
	using System.Web.Services.Protocols;
	using System.Web.Services;
    
    
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Web.Services.WebServiceBindingAttribute(Name="VersionWSSoap", Namespace="http://games.example/Arkanoid/")]
	public class VersionWS : System.Web.Services.Protocols.SoapHttpClientProtocol {
		public VersionWS() {
			// AppSettings gives null for an absent key, which selects the built-in address; any
			// other value, even an empty one, becomes the URL.
			string urlSetting = System.Configuration.ConfigurationSettings.AppSettings["Arkanoid.VersionWS.VersionWS"];
			if ((urlSetting != null)) {
				this.Url = (urlSetting + "");
			}
			else {
				this.Url = "http://games.example/Webservices/Arkanoid/VersionWS.asmx";
			}
		}
    
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://games.example/Arkanoid/GetLastestVersion", RequestNamespace="http://games.example/Arkanoid/", ResponseNamespace="http://games.example/Arkanoid/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public string GetLastestVersion() {
			// The method name keeps the service's spelling; the result is "a.b.c.d".
			object[] results = this.Invoke("GetLastestVersion", new object[0]);
			return ((string)(results[0]));
		}
	}
}
