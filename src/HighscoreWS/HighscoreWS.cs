/*
 * Client proxy for the highscore SOAP service: each public method packs its arguments into an
 * object array in parameter order, Invoke sends them as a wrapped document-literal request and
 * blocks until the answer arrives, and the results array is unpacked by position. The endpoint is
 * chosen once in the constructor, from the application setting when present, else the built-in
 * address. Callers set Timeout before calling. Transport failures, timeouts and SOAP faults
 * surface as exceptions from Invoke, while refusals the service decides on come back as a
 * ReturnCode.
 */
namespace Arkanoid.HighscoreWS {
	using System.Diagnostics;
	using System.Xml.Serialization;
	using System;
	using System.Web.Services.Protocols;
	using System.Web.Services;
    
    
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Web.Services.WebServiceBindingAttribute(Name="HighscoreWSSoap", Namespace="http://games.example/Arkanoid/")]
	public class HighscoreWS : System.Web.Services.Protocols.SoapHttpClientProtocol {
		public HighscoreWS() {
			// A missing appSettings key gives null, which selects the built-in address below.
			string urlSetting = System.Configuration.ConfigurationSettings.AppSettings["Arkanoid.HighscoreWS.HighscoreWS"];
			if ((urlSetting != null)) {
				this.Url = (urlSetting + "");
			}
			else {
				this.Url = "http://games.example/Webservices/Arkanoid/HighscoreWS.asmx";
			}
		}
    
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://games.example/Arkanoid/GetHighscores", RequestNamespace="http://games.example/Arkanoid/", ResponseNamespace="http://games.example/Arkanoid/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public ReturnCode GetHighscores(string campaignName, System.Byte campaignVersion, string gamePassword, [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)] out HighscoreEntry[] highscores) {
			// Invoke blocks the calling thread until the response arrives or Timeout elapses; the
			// array order must match the method's parameter order, since the request elements are
			// built by position.
			object[] results = this.Invoke("GetHighscores", new object[] {
				campaignName,
				campaignVersion,
				gamePassword});
			// The return value is the first result and the out parameter the second; the entries
			// come in the server's order, best score first.
			highscores = ((HighscoreEntry[])(results[1]));
			return ((ReturnCode)(results[0]));
		}
    
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://games.example/Arkanoid/GetHallOfFame", RequestNamespace="http://games.example/Arkanoid/", ResponseNamespace="http://games.example/Arkanoid/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public ReturnCode GetHallOfFame(string gamePassword, [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)] out HallOfFameEntry[] hallOfFame) {
			object[] results = this.Invoke("GetHallOfFame", new object[] {
				gamePassword});
			// results[0] is the ReturnCode and results[1] is the hall-of-fame array, as in
			// GetHighscores.
			hallOfFame = ((HallOfFameEntry[])(results[1]));
			return ((ReturnCode)(results[0]));
		}
    
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://games.example/Arkanoid/SubmitScore", RequestNamespace="http://games.example/Arkanoid/", ResponseNamespace="http://games.example/Arkanoid/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public ReturnCode SubmitScore(string campaignName, System.Byte campaignVersion, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] MD5Hash, int score, string gamePassword, string userName, string userPassword) {
			// SubmitScore has no out parameters, so results holds only the return code;
			// campaignVersion travels as a single byte, which limits versions to 0 to 255.
			object[] results = this.Invoke("SubmitScore", new object[] {
				campaignName,
				campaignVersion,
				MD5Hash,
				score,
				gamePassword,
				userName,
				userPassword});
			// MD5Hash is the hash of the campaign file as read, sent as base64.
			return ((ReturnCode)(results[0]));
		}
	}
}
