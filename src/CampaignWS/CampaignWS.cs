/*
 * Client proxy for a SOAP web service that stores and hands out game campaigns. Each remote
 * operation comes as a blocking call plus a Begin/End pair. All three forms pass the same ordered
 * argument array to the base protocol's Invoke or BeginInvoke, and the operation name string must
 * match the one in the method's SOAP attribute. Submitting uploads a campaign's XML and hash with
 * credentials, listing returns name and version pairs, and fetching returns a campaign's raw bytes
 * by name and version.
 */
namespace Arkanoid.CampaignWS {
	using System.Diagnostics;
	using System.Xml.Serialization;
	using System;
	using System.Web.Services.Protocols;
	using System.Web.Services;
    
    
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Web.Services.WebServiceBindingAttribute(Name="CampaignWSSoap", Namespace="http://campaignserver.example/Arkanoid/")]
	[System.Xml.Serialization.XmlIncludeAttribute(typeof(object[]))]
	public class CampaignWS : System.Web.Services.Protocols.SoapHttpClientProtocol {
		/// <summary>
		/// The endpoint comes from the application setting keyed by the full class name; when that
		/// key is absent the lookup yields null and a built-in default address is used instead.
		/// </summary>
		public CampaignWS() {
			string urlSetting = System.Configuration.ConfigurationSettings.AppSettings["Arkanoid.CampaignWS.CampaignWS"];
			if ((urlSetting != null)) {
				this.Url = (urlSetting + "");
			}
			else {
				this.Url = "http://campaignserver.example/Webservices/Arkanoid/CampaignWS.asmx";
			}
		}
    
		/// <summary>
		/// The order of the object array passed to Invoke must follow the parameter order declared
		/// here, since arguments are mapped to the wrapped request elements by position.
		/// </summary>
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://campaignserver.example/Arkanoid/SubmitCampaign", RequestNamespace="http://campaignserver.example/Arkanoid/", ResponseNamespace="http://campaignserver.example/Arkanoid/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public ReturnCode SubmitCampaign(string campaignName, System.Byte campaignVersion, ref object[] LevelNames, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] XmlData, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] MD5Hash, string gamePassword, string userName, string userPassword) {
			object[] results = this.Invoke("SubmitCampaign", new object[] {
				campaignName,
				campaignVersion,
				LevelNames,
				XmlData,
				MD5Hash,
				gamePassword,
				userName,
				userPassword});
			// Invoke returns the return value in slot 0 followed by each ref or out parameter in
			// declaration order, so slot 1 holds the server's version of LevelNames, which
			// replaces the caller's array.
			LevelNames = ((object[])(results[1]));
			return ((ReturnCode)(results[0]));
		}
    
		/// <summary>
		/// LevelNames is sent by value here; the server's updated list only comes back through the
		/// out parameter of EndSubmitCampaign, which must be called with the IAsyncResult this
		/// returns.
		/// </summary>
		public System.IAsyncResult BeginSubmitCampaign(string campaignName, System.Byte campaignVersion, object[] LevelNames, byte[] XmlData, byte[] MD5Hash, string gamePassword, string userName, string userPassword, System.AsyncCallback callback, object asyncState) {
			return this.BeginInvoke("SubmitCampaign", new object[] {
				campaignName,
				campaignVersion,
				LevelNames,
				XmlData,
				MD5Hash,
				gamePassword,
				userName,
				userPassword}, callback, asyncState);
		}
    
		public ReturnCode EndSubmitCampaign(System.IAsyncResult asyncResult, out object[] LevelNames) {
			object[] results = this.EndInvoke(asyncResult);
			LevelNames = ((object[])(results[1]));
			return ((ReturnCode)(results[0]));
		}
    
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://campaignserver.example/Arkanoid/GetCampaignListOnServer", RequestNamespace="http://campaignserver.example/Arkanoid/", ResponseNamespace="http://campaignserver.example/Arkanoid/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		[return: System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
		public CampaignEntry[] GetCampaignListOnServer() {
			// Sends an empty argument array because the operation takes no parameters; the entries
			// arrive in slot 0.
			object[] results = this.Invoke("GetCampaignListOnServer", new object[0]);
			return ((CampaignEntry[])(results[0]));
		}
    
		public System.IAsyncResult BeginGetCampaignListOnServer(System.AsyncCallback callback, object asyncState) {
			return this.BeginInvoke("GetCampaignListOnServer", new object[0], callback, asyncState);
		}
    
		public CampaignEntry[] EndGetCampaignListOnServer(System.IAsyncResult asyncResult) {
			object[] results = this.EndInvoke(asyncResult);
			return ((CampaignEntry[])(results[0]));
		}
    
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://campaignserver.example/Arkanoid/GetCampaignData", RequestNamespace="http://campaignserver.example/Arkanoid/", ResponseNamespace="http://campaignserver.example/Arkanoid/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		[return: System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
		public byte[] GetCampaignData(string campaignName, System.Byte campaignVerson) {
			// Returns the stored campaign as base64-decoded bytes for the given name and version
			// byte.
			object[] results = this.Invoke("GetCampaignData", new object[] {
				campaignName,
				campaignVerson});
			return ((byte[])(results[0]));
		}
    
		public System.IAsyncResult BeginGetCampaignData(string campaignName, System.Byte campaignVerson, System.AsyncCallback callback, object asyncState) {
			return this.BeginInvoke("GetCampaignData", new object[] {
				campaignName,
				campaignVerson}, callback, asyncState);
		}
    
		public byte[] EndGetCampaignData(System.IAsyncResult asyncResult) {
			object[] results = this.EndInvoke(asyncResult);
			return ((byte[])(results[0]));
		}
	}
}
