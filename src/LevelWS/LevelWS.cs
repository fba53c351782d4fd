/*
 * Client proxy for the level service: it uploads a level together with its hash and the user's
 * credentials, lists the levels the server holds, and downloads one level's bytes by name and
 * version. Each method puts its arguments into an object array in parameter order, Invoke sends
 * them as a wrapped document-literal SOAP request and blocks, and the results array is read by
 * position. The endpoint comes from the application setting when present, else the built-in
 * address. Callers set Timeout first, and failures reach them as exceptions from Invoke.
 */
namespace Arkanoid.LevelWS {
	using System.Diagnostics;
	using System.Xml.Serialization;
	using System;
	using System.Web.Services.Protocols;
	using System.Web.Services;
    
    
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Web.Services.WebServiceBindingAttribute(Name="LevelWSSoap", Namespace="http://games.example/Arkanoid/")]
	public class LevelWS : System.Web.Services.Protocols.SoapHttpClientProtocol {
		public LevelWS() {
			// A missing appSettings key gives null, which selects the built-in address.
			string urlSetting = System.Configuration.ConfigurationSettings.AppSettings["Arkanoid.LevelWS.LevelWS"];
			if ((urlSetting != null)) {
				this.Url = (urlSetting + "");
			}
			else {
				this.Url = "http://games.example/Webservices/Arkanoid/LevelWS.asmx";
			}
		}
    
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://games.example/Arkanoid/SubmitLevel", RequestNamespace="http://games.example/Arkanoid/", ResponseNamespace="http://games.example/Arkanoid/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public ReturnCode SubmitLevel(string levelName, System.Byte levelVersion, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] XmlData, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] MD5Hash, string gamePassword, string userName, string userPassword) {
			// Both byte arrays are sent as base64 elements, per their XmlElement attributes; the
			// method returns only a ReturnCode, read from results[0].
			object[] results = this.Invoke("SubmitLevel", new object[] {
				levelName,
				levelVersion,
				XmlData,
				MD5Hash,
				gamePassword,
				userName,
				userPassword});
			// levelName is the file name without ".xml"; XmlData is the level file's bytes as
			// they are on disk.
			return ((ReturnCode)(results[0]));
		}
    
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://games.example/Arkanoid/GetLevelListOnServer", RequestNamespace="http://games.example/Arkanoid/", ResponseNamespace="http://games.example/Arkanoid/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		[return: System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
		public LevelEntry[] GetLevelListOnServer() {
			// Invoke still needs an array for a method without parameters, so an empty one is
			// passed; the list is the first and only result.
			object[] results = this.Invoke("GetLevelListOnServer", new object[0]);
			return ((LevelEntry[])(results[0]));
		}
    
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://games.example/Arkanoid/GetLevelData", RequestNamespace="http://games.example/Arkanoid/", ResponseNamespace="http://games.example/Arkanoid/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		[return: System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
		public byte[] GetLevelData(string levelName, System.Byte levelVersion) {
			// Name and version together select the level, matching the fields of a LevelEntry from
			// GetLevelListOnServer.
			object[] results = this.Invoke("GetLevelData", new object[] {
				levelName,
				levelVersion});
			// Level data comes back as base64 and is decoded to raw bytes.
			return ((byte[])(results[0]));
		}
	}
}
