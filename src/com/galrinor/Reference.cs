#pragma warning disable 1591

namespace Galrinor.com.galrinor {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.42")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="AdServiceSoap", Namespace="http://galrinor.com/")]
    public partial class AdService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback GetAdHTMLOperationCompleted;
        
        private bool useDefaultCredentialsSetExplicitly;
        
        public AdService() {
            this.Url = global::Galrinor.Properties.Settings.Default.FreeRssMuncher_com_galrinor_AdService;
            if ((this.IsLocalFileSystemWebService(this.Url) == true)) {
                this.UseDefaultCredentials = true;
                this.useDefaultCredentialsSetExplicitly = false;
            }
            else {
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        public new string Url {
            get {
                return base.Url;
            }
            set {
                if ((((this.IsLocalFileSystemWebService(base.Url) == true) 
                            && (this.useDefaultCredentialsSetExplicitly == false)) 
                            && (this.IsLocalFileSystemWebService(value) == false))) {
                    base.UseDefaultCredentials = false;
                }
                base.Url = value;
            }
        }
        
        public new bool UseDefaultCredentials {
            get {
                return base.UseDefaultCredentials;
            }
            set {
                base.UseDefaultCredentials = value;
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        public event GetAdHTMLCompletedEventHandler GetAdHTMLCompleted;
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://galrinor.com/GetAdHTML", RequestNamespace="http://galrinor.com/", ResponseNamespace="http://galrinor.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetAdHTML(string Domain, string ControlVersion, string rssUsed, string UserIP, string UserCulture) {
            object[] results = this.Invoke("GetAdHTML", new object[] {
                        Domain,
                        ControlVersion,
                        rssUsed,
                        UserIP,
                        UserCulture});
            return ((string)(results[0]));
        }
        
        public void GetAdHTMLAsync(string Domain, string ControlVersion, string rssUsed, string UserIP, string UserCulture) {
            this.GetAdHTMLAsync(Domain, ControlVersion, rssUsed, UserIP, UserCulture, null);
        }
        
        public void GetAdHTMLAsync(string Domain, string ControlVersion, string rssUsed, string UserIP, string UserCulture, object userState) {
            if ((this.GetAdHTMLOperationCompleted == null)) {
                this.GetAdHTMLOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetAdHTMLOperationCompleted);
            }
            this.InvokeAsync("GetAdHTML", new object[] {
                        Domain,
                        ControlVersion,
                        rssUsed,
                        UserIP,
                        UserCulture}, this.GetAdHTMLOperationCompleted, userState);
        }
        
        private void OnGetAdHTMLOperationCompleted(object arg) {
            if ((this.GetAdHTMLCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetAdHTMLCompleted(this, new GetAdHTMLCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
        
        private bool IsLocalFileSystemWebService(string url) {
            if (((url == null) 
                        || (url == string.Empty))) {
                return false;
            }
            System.Uri wsUri = new System.Uri(url);
            if (((wsUri.Port >= 1024) 
                        && (string.Compare(wsUri.Host, "localHost", System.StringComparison.OrdinalIgnoreCase) == 0))) {
                return true;
            }
            return false;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.42")]
    public delegate void GetAdHTMLCompletedEventHandler(object sender, GetAdHTMLCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.42")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class GetAdHTMLCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal GetAdHTMLCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
}

#pragma warning restore 1591
