namespace TELLERA.Datacenter.Legacy.MessageService {
  using System.Diagnostics;
  using System.Web.Services;
  using System.ComponentModel;
  using System.Web.Services.Protocols;
  using System;
  using System.Xml.Serialization;
  
  
  [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.18408")]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.Web.Services.WebServiceBindingAttribute(Name="MessageServiceBinding", Namespace="http://dalronex.com/wsdl/MessageService")]
  [System.Xml.Serialization.SoapIncludeAttribute(typeof(StubbingMessageRequest))]
  [System.Xml.Serialization.SoapIncludeAttribute(typeof(MessageMatchConstraints))]
  [System.Xml.Serialization.SoapIncludeAttribute(typeof(ManualClassificationUserResponse))]
  [System.Xml.Serialization.SoapIncludeAttribute(typeof(ImportUserResponse))]
  [System.Xml.Serialization.SoapIncludeAttribute(typeof(OrphanMessage))]
  [System.Xml.Serialization.SoapIncludeAttribute(typeof(OrphanUserResponse))]
  [System.Xml.Serialization.SoapIncludeAttribute(typeof(StubbingPolicyUserInfoResponse))]
  [System.Xml.Serialization.SoapIncludeAttribute(typeof(MessageMatchResponse))]
  [System.Xml.Serialization.SoapIncludeAttribute(typeof(TrackingStatus))]
  [System.Xml.Serialization.SoapIncludeAttribute(typeof(MessageClassificationRequest))]
  [System.Xml.Serialization.SoapIncludeAttribute(typeof(ManualClassificationPolicyResponse))]
  public class MessageService : System.Web.Services.Protocols.SoapHttpClientProtocol {
      
      private System.Threading.SendOrPostCallback matchMessagesOperationCompleted;
      
      private System.Threading.SendOrPostCallback matchMessages2OperationCompleted;
      
      private System.Threading.SendOrPostCallback retrieveUsersForStubbingPolicyOperationCompleted;
      
      private System.Threading.SendOrPostCallback retrieveStubbingUsersOperationCompleted;
      
      private System.Threading.SendOrPostCallback retrieveImportUsersOperationCompleted;
      
      private System.Threading.SendOrPostCallback unstubMessagesOperationCompleted;
      
      private System.Threading.SendOrPostCallback stubMessagesOperationCompleted;
      
      private System.Threading.SendOrPostCallback getPotentialStubOrphansOperationCompleted;
      
      private System.Threading.SendOrPostCallback retrieveManualClassificationUsersOperationCompleted;
      
      private System.Threading.SendOrPostCallback tagMessagesOperationCompleted;
      
      private System.Threading.SendOrPostCallback getMaxMessageSizeBytesOperationCompleted;
      
      private System.Threading.SendOrPostCallback getTrackingStatusOperationCompleted;
      
      private System.Threading.SendOrPostCallback registerJobOperationCompleted;
      
      private System.Threading.SendOrPostCallback getBackendJobSummaryOperationCompleted;
      
      private System.Threading.SendOrPostCallback setClientJobSummaryOperationCompleted;
      
      private bool useDefaultCredentialsSetExplicitly;
      
      internal MessageService(string Url) {
          this.Url = Url;
      }

      public virtual void Disconnect() {
          this.ConnectionGroupName = DateTime.Now.Ticks.ToString();
      }

      protected override System.Net.WebRequest GetWebRequest(Uri uri) {
          var request = (System.Net.HttpWebRequest)base.GetWebRequest(uri);
          request.KeepAlive = false;
          if (request.Proxy != null) {
            request.Proxy.Credentials = System.Net.CredentialCache.DefaultCredentials;
          }
          request.Timeout = 1800000; // 30 minute timeout
          return request;
      }

      public MessageService() {
          this.Url = global::TELLERA.Datacenter.Properties.Settings.Default.tellera_datacenter_AuthService_AuthService;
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

      public event matchMessagesCompletedEventHandler matchMessagesCompleted;
      
      public event matchMessages2CompletedEventHandler matchMessages2Completed;
      
      public event retrieveUsersForStubbingPolicyCompletedEventHandler retrieveUsersForStubbingPolicyCompleted;
      
      public event retrieveStubbingUsersCompletedEventHandler retrieveStubbingUsersCompleted;
      
      public event retrieveImportUsersCompletedEventHandler retrieveImportUsersCompleted;
      
      public event unstubMessagesCompletedEventHandler unstubMessagesCompleted;
      
      public event stubMessagesCompletedEventHandler stubMessagesCompleted;
      
      public event getPotentialStubOrphansCompletedEventHandler getPotentialStubOrphansCompleted;
      
      public event retrieveManualClassificationUsersCompletedEventHandler retrieveManualClassificationUsersCompleted;
      
      public event tagMessagesCompletedEventHandler tagMessagesCompleted;
      
      public event getMaxMessageSizeBytesCompletedEventHandler getMaxMessageSizeBytesCompleted;
      
      public event getTrackingStatusCompletedEventHandler getTrackingStatusCompleted;
      
      public event registerJobCompletedEventHandler registerJobCompleted;
      
      public event getBackendJobSummaryCompletedEventHandler getBackendJobSummaryCompleted;
      
      public event setClientJobSummaryCompletedEventHandler setClientJobSummaryCompleted;

      [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/MessageService", ResponseNamespace="http://dalronex.com/wsdl/MessageService")]
      [return: System.Xml.Serialization.SoapElementAttribute("result")]
      public MessageMatchResponse[] matchMessages(MessageMatchConstraints[] arrayOfMessageMatchConstraints_1, string String_2, int int_3) {
          object[] results = this.Invoke("matchMessages", new object[] {
                      arrayOfMessageMatchConstraints_1,
                      String_2,
                      int_3});
          return ((MessageMatchResponse[])(results[0]));
      }
      
      public void matchMessagesAsync(MessageMatchConstraints[] arrayOfMessageMatchConstraints_1, string String_2, int int_3) {
          this.matchMessagesAsync(arrayOfMessageMatchConstraints_1, String_2, int_3, null);
      }
      
      public void matchMessagesAsync(MessageMatchConstraints[] arrayOfMessageMatchConstraints_1, string String_2, int int_3, object userState) {
          if ((this.matchMessagesOperationCompleted == null)) {
              this.matchMessagesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnmatchMessagesOperationCompleted);
          }
          this.InvokeAsync("matchMessages", new object[] {
                      arrayOfMessageMatchConstraints_1,
                      String_2,
                      int_3}, this.matchMessagesOperationCompleted, userState);
      }
      
      private void OnmatchMessagesOperationCompleted(object arg) {
          if ((this.matchMessagesCompleted != null)) {
              System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
              this.matchMessagesCompleted(this, new matchMessagesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
          }
      }
      
      [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/MessageService", ResponseNamespace="http://dalronex.com/wsdl/MessageService")]
      [return: System.Xml.Serialization.SoapElementAttribute("result")]
      public MessageMatchResponse[] matchMessages2(MessageMatchConstraints[] arrayOfMessageMatchConstraints_1, string String_2, int int_3, int int_4) {
          object[] results = this.Invoke("matchMessages2", new object[] {
                      arrayOfMessageMatchConstraints_1,
                      String_2,
                      int_3,
                      int_4});
          return ((MessageMatchResponse[])(results[0]));
      }
      
      public void matchMessages2Async(MessageMatchConstraints[] arrayOfMessageMatchConstraints_1, string String_2, int int_3, int int_4) {
          this.matchMessages2Async(arrayOfMessageMatchConstraints_1, String_2, int_3, int_4, null);
      }
      
      public void matchMessages2Async(MessageMatchConstraints[] arrayOfMessageMatchConstraints_1, string String_2, int int_3, int int_4, object userState) {
          if ((this.matchMessages2OperationCompleted == null)) {
              this.matchMessages2OperationCompleted = new System.Threading.SendOrPostCallback(this.OnmatchMessages2OperationCompleted);
          }
          this.InvokeAsync("matchMessages2", new object[] {
                      arrayOfMessageMatchConstraints_1,
                      String_2,
                      int_3,
                      int_4}, this.matchMessages2OperationCompleted, userState);
      }
      
      private void OnmatchMessages2OperationCompleted(object arg) {
          if ((this.matchMessages2Completed != null)) {
              System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
              this.matchMessages2Completed(this, new matchMessages2CompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
          }
      }
      
      [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/MessageService", ResponseNamespace="http://dalronex.com/wsdl/MessageService")]
      [return: System.Xml.Serialization.SoapElementAttribute("result")]
      public StubbingPolicyUserInfoResponse[] retrieveUsersForStubbingPolicy(string String_1) {
          object[] results = this.Invoke("retrieveUsersForStubbingPolicy", new object[] {
                      String_1});
          return ((StubbingPolicyUserInfoResponse[])(results[0]));
      }
      
      public void retrieveUsersForStubbingPolicyAsync(string String_1) {
          this.retrieveUsersForStubbingPolicyAsync(String_1, null);
      }
      
      public void retrieveUsersForStubbingPolicyAsync(string String_1, object userState) {
          if ((this.retrieveUsersForStubbingPolicyOperationCompleted == null)) {
              this.retrieveUsersForStubbingPolicyOperationCompleted = new System.Threading.SendOrPostCallback(this.OnretrieveUsersForStubbingPolicyOperationCompleted);
          }
          this.InvokeAsync("retrieveUsersForStubbingPolicy", new object[] {
                      String_1}, this.retrieveUsersForStubbingPolicyOperationCompleted, userState);
      }
      
      private void OnretrieveUsersForStubbingPolicyOperationCompleted(object arg) {
          if ((this.retrieveUsersForStubbingPolicyCompleted != null)) {
              System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
              this.retrieveUsersForStubbingPolicyCompleted(this, new retrieveUsersForStubbingPolicyCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
          }
      }
      
      [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/MessageService", ResponseNamespace="http://dalronex.com/wsdl/MessageService")]
      [return: System.Xml.Serialization.SoapElementAttribute("result")]
      public StubbingPolicyUserInfoResponse[] retrieveStubbingUsers(string String_1, string[] arrayOfString_2) {
          object[] results = this.Invoke("retrieveStubbingUsers", new object[] {
                      String_1,
                      arrayOfString_2});
          return ((StubbingPolicyUserInfoResponse[])(results[0]));
      }
      
      public void retrieveStubbingUsersAsync(string String_1, string[] arrayOfString_2) {
          this.retrieveStubbingUsersAsync(String_1, arrayOfString_2, null);
      }
      
      public void retrieveStubbingUsersAsync(string String_1, string[] arrayOfString_2, object userState) {
          if ((this.retrieveStubbingUsersOperationCompleted == null)) {
              this.retrieveStubbingUsersOperationCompleted = new System.Threading.SendOrPostCallback(this.OnretrieveStubbingUsersOperationCompleted);
          }
          this.InvokeAsync("retrieveStubbingUsers", new object[] {
                      String_1,
                      arrayOfString_2}, this.retrieveStubbingUsersOperationCompleted, userState);
      }
      
      private void OnretrieveStubbingUsersOperationCompleted(object arg) {
          if ((this.retrieveStubbingUsersCompleted != null)) {
              System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
              this.retrieveStubbingUsersCompleted(this, new retrieveStubbingUsersCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
          }
      }

      [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/MessageService", ResponseNamespace="http://dalronex.com/wsdl/MessageService")]
      [return: System.Xml.Serialization.SoapElementAttribute("result")]
      public ImportUserResponse[] retrieveImportUsers(string String_1, string[] arrayOfString_2) {
          object[] results = this.Invoke("retrieveImportUsers", new object[] {
                      String_1,
                      arrayOfString_2});
          return ((ImportUserResponse[])(results[0]));
      }

      public void retrieveImportUsersAsync(string String_1, string[] arrayOfString_2) {
          this.retrieveImportUsersAsync(String_1, arrayOfString_2, null);
      }

      public void retrieveImportUsersAsync(string String_1, string[] arrayOfString_2, object userState) {
          if ((this.retrieveImportUsersOperationCompleted == null)) {
              this.retrieveImportUsersOperationCompleted = new System.Threading.SendOrPostCallback(this.OnretrieveImportUsersOperationCompleted);
          }
          this.InvokeAsync("retrieveImportUsers", new object[] {
                      String_1,
                      arrayOfString_2}, this.retrieveImportUsersOperationCompleted, userState);
      }

      private void OnretrieveImportUsersOperationCompleted(object arg) {
          if ((this.retrieveImportUsersCompleted != null)) {
              System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
              this.retrieveImportUsersCompleted(this, new retrieveImportUsersCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
          }
      }

      [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/MessageService", ResponseNamespace="http://dalronex.com/wsdl/MessageService")]
      public void unstubMessages(string String_1, StubbingMessageRequest[] arrayOfStubbingMessageRequest_2) {
          this.Invoke("unstubMessages", new object[] {
                      String_1,
                      arrayOfStubbingMessageRequest_2});
      }
      
      public void unstubMessagesAsync(string String_1, StubbingMessageRequest[] arrayOfStubbingMessageRequest_2) {
          this.unstubMessagesAsync(String_1, arrayOfStubbingMessageRequest_2, null);
      }
      
      public void unstubMessagesAsync(string String_1, StubbingMessageRequest[] arrayOfStubbingMessageRequest_2, object userState) {
          if ((this.unstubMessagesOperationCompleted == null)) {
              this.unstubMessagesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnunstubMessagesOperationCompleted);
          }
          this.InvokeAsync("unstubMessages", new object[] {
                      String_1,
                      arrayOfStubbingMessageRequest_2}, this.unstubMessagesOperationCompleted, userState);
      }
      
      private void OnunstubMessagesOperationCompleted(object arg) {
          if ((this.unstubMessagesCompleted != null)) {
              System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
              this.unstubMessagesCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
          }
      }

      [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/MessageService", ResponseNamespace="http://dalronex.com/wsdl/MessageService")]
      public void stubMessages(string String_1, StubbingMessageRequest[] arrayOfStubbingMessageRequest_2) {
          this.Invoke("stubMessages", new object[] {
                      String_1,
                      arrayOfStubbingMessageRequest_2});
      }
      
      public void stubMessagesAsync(string String_1, StubbingMessageRequest[] arrayOfStubbingMessageRequest_2) {
          this.stubMessagesAsync(String_1, arrayOfStubbingMessageRequest_2, null);
      }
      
      public void stubMessagesAsync(string String_1, StubbingMessageRequest[] arrayOfStubbingMessageRequest_2, object userState) {
          if ((this.stubMessagesOperationCompleted == null)) {
              this.stubMessagesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnstubMessagesOperationCompleted);
          }
          this.InvokeAsync("stubMessages", new object[] {
                      String_1,
                      arrayOfStubbingMessageRequest_2}, this.stubMessagesOperationCompleted, userState);
      }
      
      private void OnstubMessagesOperationCompleted(object arg) {
          if ((this.stubMessagesCompleted != null)) {
              System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
              this.stubMessagesCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
          }
      }
      
      [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/MessageService", ResponseNamespace="http://dalronex.com/wsdl/MessageService")]
      [return: System.Xml.Serialization.SoapElementAttribute("result")]
      public OrphanUserResponse[] getPotentialStubOrphans(string String_1, int[] arrayOfint_2) {
          object[] results = this.Invoke("getPotentialStubOrphans", new object[] {
                      String_1,
                      arrayOfint_2});
          return ((OrphanUserResponse[])(results[0]));
      }
      
      public void getPotentialStubOrphansAsync(string String_1, int[] arrayOfint_2) {
          this.getPotentialStubOrphansAsync(String_1, arrayOfint_2, null);
      }
      
      public void getPotentialStubOrphansAsync(string String_1, int[] arrayOfint_2, object userState) {
          if ((this.getPotentialStubOrphansOperationCompleted == null)) {
              this.getPotentialStubOrphansOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetPotentialStubOrphansOperationCompleted);
          }
          this.InvokeAsync("getPotentialStubOrphans", new object[] {
                      String_1,
                      arrayOfint_2}, this.getPotentialStubOrphansOperationCompleted, userState);
      }
      
      private void OngetPotentialStubOrphansOperationCompleted(object arg) {
          if ((this.getPotentialStubOrphansCompleted != null)) {
              System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
              this.getPotentialStubOrphansCompleted(this, new getPotentialStubOrphansCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
          }
      }
      
      [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/MessageService", ResponseNamespace="http://dalronex.com/wsdl/MessageService")]
      [return: System.Xml.Serialization.SoapElementAttribute("result")]
      public ManualClassificationUserResponse[] retrieveManualClassificationUsers(string String_1) {
          object[] results = this.Invoke("retrieveManualClassificationUsers", new object[] {
                      String_1});
          return ((ManualClassificationUserResponse[])(results[0]));
      }
      
      public void retrieveManualClassificationUsersAsync(string String_1) {
          this.retrieveManualClassificationUsersAsync(String_1, null);
      }
      
      public void retrieveManualClassificationUsersAsync(string String_1, object userState) {
          if ((this.retrieveManualClassificationUsersOperationCompleted == null)) {
              this.retrieveManualClassificationUsersOperationCompleted = new System.Threading.SendOrPostCallback(this.OnretrieveManualClassificationUsersOperationCompleted);
          }
          this.InvokeAsync("retrieveManualClassificationUsers", new object[] {
                      String_1}, this.retrieveManualClassificationUsersOperationCompleted, userState);
      }
      
      private void OnretrieveManualClassificationUsersOperationCompleted(object arg) {
          if ((this.retrieveManualClassificationUsersCompleted != null)) {
              System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
              this.retrieveManualClassificationUsersCompleted(this, new retrieveManualClassificationUsersCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
          }
      }
      
      [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/MessageService", ResponseNamespace="http://dalronex.com/wsdl/MessageService")]
      public void tagMessages(string String_1, MessageClassificationRequest[] arrayOfMessageClassificationRequest_2) {
          this.Invoke("tagMessages", new object[] {
                      String_1,
                      arrayOfMessageClassificationRequest_2});
      }
      
      public void tagMessagesAsync(string String_1, MessageClassificationRequest[] arrayOfMessageClassificationRequest_2) {
          this.tagMessagesAsync(String_1, arrayOfMessageClassificationRequest_2, null);
      }
      
      public void tagMessagesAsync(string String_1, MessageClassificationRequest[] arrayOfMessageClassificationRequest_2, object userState) {
          if ((this.tagMessagesOperationCompleted == null)) {
              this.tagMessagesOperationCompleted = new System.Threading.SendOrPostCallback(this.OntagMessagesOperationCompleted);
          }
          this.InvokeAsync("tagMessages", new object[] {
                      String_1,
                      arrayOfMessageClassificationRequest_2}, this.tagMessagesOperationCompleted, userState);
      }
      
      private void OntagMessagesOperationCompleted(object arg) {
          if ((this.tagMessagesCompleted != null)) {
              System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
              this.tagMessagesCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
          }
      }
      
      [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/MessageService", ResponseNamespace="http://dalronex.com/wsdl/MessageService")]
      [return: System.Xml.Serialization.SoapElementAttribute("result")]
      public long getMaxMessageSizeBytes() {
          object[] results = this.Invoke("getMaxMessageSizeBytes", new object[0]);
          return ((long)(results[0]));
      }
      
      public void getMaxMessageSizeBytesAsync() {
          this.getMaxMessageSizeBytesAsync(null);
      }
      
      public void getMaxMessageSizeBytesAsync(object userState) {
          if ((this.getMaxMessageSizeBytesOperationCompleted == null)) {
              this.getMaxMessageSizeBytesOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetMaxMessageSizeBytesOperationCompleted);
          }
          this.InvokeAsync("getMaxMessageSizeBytes", new object[0], this.getMaxMessageSizeBytesOperationCompleted, userState);
      }
      
      private void OngetMaxMessageSizeBytesOperationCompleted(object arg) {
          if ((this.getMaxMessageSizeBytesCompleted != null)) {
              System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
              this.getMaxMessageSizeBytesCompleted(this, new getMaxMessageSizeBytesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
          }
      }
      
      [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/MessageService", ResponseNamespace="http://dalronex.com/wsdl/MessageService")]
      [return: System.Xml.Serialization.SoapElementAttribute("result")]
      public TrackingStatus[] getTrackingStatus(string String_1, string[] arrayOfString_2) {
          object[] results = this.Invoke("getTrackingStatus", new object[] {
                      String_1,
                      arrayOfString_2});
          return ((TrackingStatus[])(results[0]));
      }
      
      public void getTrackingStatusAsync(string String_1, string[] arrayOfString_2) {
          this.getTrackingStatusAsync(String_1, arrayOfString_2, null);
      }
      
      public void getTrackingStatusAsync(string String_1, string[] arrayOfString_2, object userState) {
          if ((this.getTrackingStatusOperationCompleted == null)) {
              this.getTrackingStatusOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetTrackingStatusOperationCompleted);
          }
          this.InvokeAsync("getTrackingStatus", new object[] {
                      String_1,
                      arrayOfString_2}, this.getTrackingStatusOperationCompleted, userState);
      }
      
      private void OngetTrackingStatusOperationCompleted(object arg) {
          if ((this.getTrackingStatusCompleted != null)) {
              System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
              this.getTrackingStatusCompleted(this, new getTrackingStatusCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
          }
      }
      
      [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/MessageService", ResponseNamespace="http://dalronex.com/wsdl/MessageService")]
      public void registerJob(string String_1, string String_2, string String_3) {
          this.Invoke("registerJob", new object[] {
                      String_1,
                      String_2,
                      String_3});
      }
      
      public void registerJobAsync(string String_1, string String_2, string String_3) {
          this.registerJobAsync(String_1, String_2, String_3, null);
      }
      
      public void registerJobAsync(string String_1, string String_2, string String_3, object userState) {
          if ((this.registerJobOperationCompleted == null)) {
              this.registerJobOperationCompleted = new System.Threading.SendOrPostCallback(this.OnregisterJobOperationCompleted);
          }
          this.InvokeAsync("registerJob", new object[] {
                      String_1,
                      String_2,
                      String_3}, this.registerJobOperationCompleted, userState);
      }
      
      private void OnregisterJobOperationCompleted(object arg) {
          if ((this.registerJobCompleted != null)) {
              System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
              this.registerJobCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
          }
      }
      
      [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/MessageService", ResponseNamespace="http://dalronex.com/wsdl/MessageService")]
      [return: System.Xml.Serialization.SoapElementAttribute("result")]
      public BackendJobSummary getBackendJobSummary(string String_1, string String_2) {
          object[] results = this.Invoke("getBackendJobSummary", new object[] {
                      String_1,
                      String_2});
          return ((BackendJobSummary)(results[0]));
      }
      
      public void getBackendJobSummaryAsync(string String_1, string String_2) {
          this.getBackendJobSummaryAsync(String_1, String_2, null);
      }
      
      public void getBackendJobSummaryAsync(string String_1, string String_2, object userState) {
          if ((this.getBackendJobSummaryOperationCompleted == null)) {
              this.getBackendJobSummaryOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetBackendJobSummaryOperationCompleted);
          }
          this.InvokeAsync("getBackendJobSummary", new object[] {
                      String_1,
                      String_2}, this.getBackendJobSummaryOperationCompleted, userState);
      }
      
      private void OngetBackendJobSummaryOperationCompleted(object arg) {
          if ((this.getBackendJobSummaryCompleted != null)) {
              System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
              this.getBackendJobSummaryCompleted(this, new getBackendJobSummaryCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
          }
      }
      
      [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/MessageService", ResponseNamespace="http://dalronex.com/wsdl/MessageService")]
      public void setClientJobSummary(string String_1, string String_2, ClientJobSummary ClientJobSummary_3) {
          this.Invoke("setClientJobSummary", new object[] {
                      String_1,
                      String_2,
                      ClientJobSummary_3});
      }
      
      public void setClientJobSummaryAsync(string String_1, string String_2, ClientJobSummary ClientJobSummary_3) {
          this.setClientJobSummaryAsync(String_1, String_2, ClientJobSummary_3, null);
      }
      
      public void setClientJobSummaryAsync(string String_1, string String_2, ClientJobSummary ClientJobSummary_3, object userState) {
          if ((this.setClientJobSummaryOperationCompleted == null)) {
              this.setClientJobSummaryOperationCompleted = new System.Threading.SendOrPostCallback(this.OnsetClientJobSummaryOperationCompleted);
          }
          this.InvokeAsync("setClientJobSummary", new object[] {
                      String_1,
                      String_2,
                      ClientJobSummary_3}, this.setClientJobSummaryOperationCompleted, userState);
      }
      
      private void OnsetClientJobSummaryOperationCompleted(object arg) {
          if ((this.setClientJobSummaryCompleted != null)) {
              System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
              this.setClientJobSummaryCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
          }
      }
      
      public new void CancelAsync(object userState) {
          base.CancelAsync(userState);
      }
      
      private bool IsLocalFileSystemWebService(string url) {
          if (url == null || url == string.Empty) {
                return false;
          }
          System.Uri wsUri = new System.Uri(url);
          if ((wsUri.Port >= 1024 && string.Compare(wsUri.Host, "localHost", System.StringComparison.OrdinalIgnoreCase) == 0)) {
              return true;
          }
          return false;
      }
  }
}
