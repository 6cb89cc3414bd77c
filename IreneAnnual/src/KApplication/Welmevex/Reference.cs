using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace KApplication.Welmevex {
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.5420")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="WelmevexSoap", Namespace="http://tempuri.org/")]
    public partial class Welmevex : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback GetKeyOperationCompleted;
        
        private System.Threading.SendOrPostCallback ExtractSFIDOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetUpdateOperationCompleted;
        
        private bool useDefaultCredentialsSetExplicitly;

        // Read before the first proxy is made: Mono's web services then swap the configuration in a second AppDomain.
        private static readonly string ConfiguredUrl = System.Configuration.ConfigurationManager.AppSettings["WelmevexUrl"];
        
        /// <remarks/>
        public Welmevex() {
            this.Url = ConfiguredUrl ?? "http://203.0.113.10:8089/Welmevex.asmx";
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
        
        /// <remarks/>
        public event GetKeyCompletedEventHandler GetKeyCompleted;
        
        /// <remarks/>
        public event ExtractSFIDCompletedEventHandler ExtractSFIDCompleted;
        
        /// <remarks/>
        public event GetUpdateCompletedEventHandler GetUpdateCompleted;
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetKey", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetKey(string licCompany, string licBuyer, string licRUC, string licPhone, string licEmail, string strFUX, string strOptions, System.DateTime timeUserCurrent, System.DateTime timeUserExpiration, int licPCode) {
            object[] results = this.Invoke("GetKey", new object[] {
                        licCompany,
                        licBuyer,
                        licRUC,
                        licPhone,
                        licEmail,
                        strFUX,
                        strOptions,
                        timeUserCurrent,
                        timeUserExpiration,
                        licPCode});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void GetKeyAsync(string licCompany, string licBuyer, string licRUC, string licPhone, string licEmail, string strFUX, string strOptions, System.DateTime timeUserCurrent, System.DateTime timeUserExpiration, int licPCode) {
            this.GetKeyAsync(licCompany, licBuyer, licRUC, licPhone, licEmail, strFUX, strOptions, timeUserCurrent, timeUserExpiration, licPCode, null);
        }
        
        /// <remarks/>
        public void GetKeyAsync(string licCompany, string licBuyer, string licRUC, string licPhone, string licEmail, string strFUX, string strOptions, System.DateTime timeUserCurrent, System.DateTime timeUserExpiration, int licPCode, object userState) {
            if ((this.GetKeyOperationCompleted == null)) {
                this.GetKeyOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetKeyOperationCompleted);
            }
            this.InvokeAsync("GetKey", new object[] {
                        licCompany,
                        licBuyer,
                        licRUC,
                        licPhone,
                        licEmail,
                        strFUX,
                        strOptions,
                        timeUserCurrent,
                        timeUserExpiration,
                        licPCode}, this.GetKeyOperationCompleted, userState);
        }
        
        private void OnGetKeyOperationCompleted(object arg) {
            if ((this.GetKeyCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetKeyCompleted(this, new GetKeyCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/ExtractSFID", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string ExtractSFID(string strOptions, System.DateTime timeUserCurrent, int licPCode) {
            object[] results = this.Invoke("ExtractSFID", new object[] {
                        strOptions,
                        timeUserCurrent,
                        licPCode});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void ExtractSFIDAsync(string strOptions, System.DateTime timeUserCurrent, int licPCode) {
            this.ExtractSFIDAsync(strOptions, timeUserCurrent, licPCode, null);
        }
        
        /// <remarks/>
        public void ExtractSFIDAsync(string strOptions, System.DateTime timeUserCurrent, int licPCode, object userState) {
            if ((this.ExtractSFIDOperationCompleted == null)) {
                this.ExtractSFIDOperationCompleted = new System.Threading.SendOrPostCallback(this.OnExtractSFIDOperationCompleted);
            }
            this.InvokeAsync("ExtractSFID", new object[] {
                        strOptions,
                        timeUserCurrent,
                        licPCode}, this.ExtractSFIDOperationCompleted, userState);
        }
        
        private void OnExtractSFIDOperationCompleted(object arg) {
            if ((this.ExtractSFIDCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ExtractSFIDCompleted(this, new ExtractSFIDCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetUpdate", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public UploadData GetUpdate(string upl_CODE, string upl_ID) {
            object[] results = this.Invoke("GetUpdate", new object[] {
                        upl_CODE,
                        upl_ID});
            return ((UploadData)(results[0]));
        }
        
        /// <remarks/>
        public void GetUpdateAsync(string upl_CODE, string upl_ID) {
            this.GetUpdateAsync(upl_CODE, upl_ID, null);
        }
        
        /// <remarks/>
        public void GetUpdateAsync(string upl_CODE, string upl_ID, object userState) {
            if ((this.GetUpdateOperationCompleted == null)) {
                this.GetUpdateOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetUpdateOperationCompleted);
            }
            this.InvokeAsync("GetUpdate", new object[] {
                        upl_CODE,
                        upl_ID}, this.GetUpdateOperationCompleted, userState);
        }
        
        private void OnGetUpdateOperationCompleted(object arg) {
            if ((this.GetUpdateCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetUpdateCompleted(this, new GetUpdateCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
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
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.5420")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public partial class UploadData {
        
        private string upl_IDField;
        
        private string upl_URLField;
        
        /// <remarks/>
        public string upl_ID {
            get {
                return this.upl_IDField;
            }
            set {
                this.upl_IDField = value;
            }
        }
        
        /// <remarks/>
        public string upl_URL {
            get {
                return this.upl_URLField;
            }
            set {
                this.upl_URLField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.5420")]
    public delegate void GetKeyCompletedEventHandler(object sender, GetKeyCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.5420")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class GetKeyCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal GetKeyCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.5420")]
    public delegate void ExtractSFIDCompletedEventHandler(object sender, ExtractSFIDCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.5420")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class ExtractSFIDCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal ExtractSFIDCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.5420")]
    public delegate void GetUpdateCompletedEventHandler(object sender, GetUpdateCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.5420")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class GetUpdateCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal GetUpdateCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public UploadData Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((UploadData)(this.results[0]));
            }
        }
    }
}
