/*
 * A SOAP client for a burial-records web service. Each remote operation has three members: a
 * blocking call, a Begin call that starts it in the background, and an End call that takes that
 * call's IAsyncResult and returns the result. All operations return a single string that this
 * class passes through without parsing. Apart from GetHashValue, every operation sends the
 * caller's UserName and HashValue first and a MaxResults count third. The class does not compute
 * or cache HashValue, so a caller must supply it on every call.
 */
namespace BurialServiceReader.com.innofactor.test {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    
    
    /// <summary>
    /// DebuggerStepThrough makes the debugger step over these members. DesignerCategory("code")
    /// opens the class in the code view rather than a designer. WebServiceBinding names the SOAP
    /// binding and the XML namespace that the method attributes below also use. The base
    /// SoapHttpClientProtocol does the XML serialization, the HTTP POST and the fault handling.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="BurialWebServiceSoap", Namespace="http://www.innofactor.com/")]
    public class BurialWebService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <summary>
        /// A new instance always targets the fixed test endpoint below. Assign Url after
        /// construction to reach another server; the methods use whatever Url holds at the time of
        /// each call.
        /// </summary>
        public BurialWebService() {
            // The address uses HTTPS, so the base class sends these requests over TLS.
            this.Url = "https://test.innofactor.com/dortevio/services/Burial/webservice.asmx";
        }
        
        /// <summary>
        /// Wrapped/Literal means the request body is one element named after the operation, in
        /// RequestNamespace, with one child per parameter named exactly as the C# parameter.
        /// Renaming a parameter therefore changes the XML that is sent. The first argument is sent
        /// as the SOAPAction header.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.innofactor.com/GetGraves", RequestNamespace="http://www.innofactor.com/", ResponseNamespace="http://www.innofactor.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetGraves(string UserName, string HashValue, int MaxResults, string OrderField, string CongregationName, string CemeteryCode, string CemeterySectionName) {
            // Invoke finds the SOAP metadata by the method name "GetGraves", so that string must
            // match this method's name. Array positions must follow the parameter order, because
            // values are matched to elements by index. For example, MaxResults 10 sits at index 2
            // and is written as the third child element.
            object[] results = this.Invoke("GetGraves", new object[] {
                        UserName,
                        HashValue,
                        MaxResults,
                        OrderField,
                        CongregationName,
                        CemeteryCode,
                        CemeterySectionName});
            // Invoke returns the return value at index 0, followed by out or ref values; there are
            // none here. The cast fails if the response carries a non-string type. A SOAP fault
            // surfaces as an exception from Invoke instead of reaching this line.
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Returns at once. The request runs in the background, callback is invoked when it
        /// finishes, and asyncState is handed back through IAsyncResult.AsyncState.
        /// </summary>
        public System.IAsyncResult BeginGetGraves(string UserName, string HashValue, int MaxResults, string OrderField, string CongregationName, string CemeteryCode, string CemeterySectionName, System.AsyncCallback callback, object asyncState) {
            // BeginInvoke reuses the metadata from the synchronous GetGraves, which has the
            // SoapDocumentMethod attribute, so the name and argument order here must stay in step
            // with that method.
            return this.BeginInvoke("GetGraves", new object[] {
                        UserName,
                        HashValue,
                        MaxResults,
                        OrderField,
                        CongregationName,
                        CemeteryCode,
                        CemeterySectionName}, callback, asyncState);
        }
        
        /// <summary>
        /// Pass the IAsyncResult from BeginGetGraves. If the call has not finished, this blocks
        /// until it does.
        /// </summary>
        public string EndGetGraves(System.IAsyncResult asyncResult) {
            // Any error raised during the background call, such as a SOAP fault or a network
            // failure, is rethrown here rather than in the callback.
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// The only operation without UserName, HashValue or MaxResults: it takes one string and
        /// returns one string, both passed through unchanged.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.innofactor.com/GetHashValue", RequestNamespace="http://www.innofactor.com/", ResponseNamespace="http://www.innofactor.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetHashValue(string ParamString) {
            // The single argument is sent as the element ParamString.
            object[] results = this.Invoke("GetHashValue", new object[] {
                        ParamString});
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Same pattern as BeginGetGraves, with ParamString as the only request element.
        /// </summary>
        public System.IAsyncResult BeginGetHashValue(string ParamString, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetHashValue", new object[] {
                        ParamString}, callback, asyncState);
        }
        
        /// <summary>
        /// Must receive the IAsyncResult from BeginGetHashValue; a result from another operation's
        /// Begin call would be read with the wrong operation's response shape.
        /// </summary>
        public string EndGetHashValue(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Takes only a congregation filter, so it asks for cemeteries one level above the section
        /// and row operations below. On the wire the request element is named GetCemetaries, taken
        /// from this method name.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.innofactor.com/GetCemetaries", RequestNamespace="http://www.innofactor.com/", ResponseNamespace="http://www.innofactor.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetCemetaries(string UserName, string HashValue, int MaxResults, string CongregationName) {
            // Four elements in this order: UserName, HashValue, MaxResults, CongregationName.
            object[] results = this.Invoke("GetCemetaries", new object[] {
                        UserName,
                        HashValue,
                        MaxResults,
                        CongregationName});
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Argument order must match GetCemetaries, because BeginInvoke maps values to elements by
        /// position.
        /// </summary>
        public System.IAsyncResult BeginGetCemetaries(string UserName, string HashValue, int MaxResults, string CongregationName, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetCemetaries", new object[] {
                        UserName,
                        HashValue,
                        MaxResults,
                        CongregationName}, callback, asyncState);
        }
        
        /// <summary>
        /// Blocks until the GetCemetaries request finishes, then casts the single return value to
        /// string.
        /// </summary>
        public string EndGetCemetaries(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// The code parameter here is named CemetaryCode, so the request element is CemetaryCode.
        /// The GetGraves family sends CemeteryCode instead, and since XML names are exact, the two
        /// are different elements.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.innofactor.com/GetCemetarySections", RequestNamespace="http://www.innofactor.com/", ResponseNamespace="http://www.innofactor.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetCemetarySections(string UserName, string HashValue, int MaxResults, string CongregationName, string CemetaryCode) {
            // Five values; CemetaryCode at index 4 narrows the congregation's cemeteries to one.
            object[] results = this.Invoke("GetCemetarySections", new object[] {
                        UserName,
                        HashValue,
                        MaxResults,
                        CongregationName,
                        CemetaryCode});
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Same five arguments in the same order as GetCemetarySections, plus the callback and
        /// state.
        /// </summary>
        public System.IAsyncResult BeginGetCemetarySections(string UserName, string HashValue, int MaxResults, string CongregationName, string CemetaryCode, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetCemetarySections", new object[] {
                        UserName,
                        HashValue,
                        MaxResults,
                        CongregationName,
                        CemetaryCode}, callback, asyncState);
        }
        
        /// <summary>
        /// Any exception from the remote call is rethrown from this End call.
        /// </summary>
        public string EndGetCemetarySections(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Adds CemetarySectionName as a sixth element, narrowing down to the rows of one section
        /// within a cemetery.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.innofactor.com/GetCemetarySectionRows", RequestNamespace="http://www.innofactor.com/", ResponseNamespace="http://www.innofactor.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetCemetarySectionRows(string UserName, string HashValue, int MaxResults, string CongregationName, string CemetaryCode, string CemetarySectionName) {
            // Index 5 carries CemetarySectionName; indexes 0 to 4 match GetCemetarySections.
            object[] results = this.Invoke("GetCemetarySectionRows", new object[] {
                        UserName,
                        HashValue,
                        MaxResults,
                        CongregationName,
                        CemetaryCode,
                        CemetarySectionName});
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Starts GetCemetarySectionRows without blocking; the callback may run on a thread other
        /// than the caller's.
        /// </summary>
        public System.IAsyncResult BeginGetCemetarySectionRows(string UserName, string HashValue, int MaxResults, string CongregationName, string CemetaryCode, string CemetarySectionName, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetCemetarySectionRows", new object[] {
                        UserName,
                        HashValue,
                        MaxResults,
                        CongregationName,
                        CemetaryCode,
                        CemetarySectionName}, callback, asyncState);
        }
        
        /// <summary>
        /// Call once per Begin call, with that call's IAsyncResult.
        /// </summary>
        public string EndGetCemetarySectionRows(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Searches by DeceasedName instead of by congregation, cemetery or section, so it sends
        /// only the three common values plus the name.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.innofactor.com/GetGravesByDeceasedName", RequestNamespace="http://www.innofactor.com/", ResponseNamespace="http://www.innofactor.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetGravesByDeceasedName(string UserName, string HashValue, int MaxResults, string DeceasedName) {
            // DeceasedName is serialized at index 3 as the element DeceasedName.
            object[] results = this.Invoke("GetGravesByDeceasedName", new object[] {
                        UserName,
                        HashValue,
                        MaxResults,
                        DeceasedName});
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Same positional rule: DeceasedName must stay fourth, before callback and asyncState.
        /// </summary>
        public System.IAsyncResult BeginGetGravesByDeceasedName(string UserName, string HashValue, int MaxResults, string DeceasedName, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetGravesByDeceasedName", new object[] {
                        UserName,
                        HashValue,
                        MaxResults,
                        DeceasedName}, callback, asyncState);
        }
        
        /// <summary>
        /// Returns the service's string unchanged; any parsing is the caller's job.
        /// </summary>
        public string EndGetGravesByDeceasedName(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// ContractNumber is an int, so it is serialized as an XML integer, and a caller holding a
        /// string number must convert it first.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.innofactor.com/GetGravesByContractNumber", RequestNamespace="http://www.innofactor.com/", ResponseNamespace="http://www.innofactor.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetGravesByContractNumber(string UserName, string HashValue, int MaxResults, int ContractNumber) {
            // The boxed int at index 3 is written as the ContractNumber element.
            object[] results = this.Invoke("GetGravesByContractNumber", new object[] {
                        UserName,
                        HashValue,
                        MaxResults,
                        ContractNumber});
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Accepts the same int ContractNumber as the blocking version.
        /// </summary>
        public System.IAsyncResult BeginGetGravesByContractNumber(string UserName, string HashValue, int MaxResults, int ContractNumber, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetGravesByContractNumber", new object[] {
                        UserName,
                        HashValue,
                        MaxResults,
                        ContractNumber}, callback, asyncState);
        }
        
        /// <summary>
        /// Blocks until GetGravesByContractNumber finishes, then returns its string result.
        /// </summary>
        public string EndGetGravesByContractNumber(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// The operation is GetGravesByPossessorName, but the parameter, and so the request
        /// element, is PossessoryName. Keep the name as it is, or the sent element changes.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.innofactor.com/GetGravesByPossessorName", RequestNamespace="http://www.innofactor.com/", ResponseNamespace="http://www.innofactor.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetGravesByPossessorName(string UserName, string HashValue, int MaxResults, string PossessoryName) {
            // Four values, with PossessoryName last.
            object[] results = this.Invoke("GetGravesByPossessorName", new object[] {
                        UserName,
                        HashValue,
                        MaxResults,
                        PossessoryName});
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// The fourth argument becomes the PossessoryName element, as in the blocking call.
        /// </summary>
        public System.IAsyncResult BeginGetGravesByPossessorName(string UserName, string HashValue, int MaxResults, string PossessoryName, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetGravesByPossessorName", new object[] {
                        UserName,
                        HashValue,
                        MaxResults,
                        PossessoryName}, callback, asyncState);
        }
        
        /// <summary>
        /// Casts index 0 of the EndInvoke result, the only return value.
        /// </summary>
        public string EndGetGravesByPossessorName(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Takes the same seven values as GetGraves, but the sort parameter is the lowercase
        /// orderfield, so it is sent as element orderfield rather than OrderField.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.innofactor.com/GetDeceased", RequestNamespace="http://www.innofactor.com/", ResponseNamespace="http://www.innofactor.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetDeceased(string UserName, string HashValue, int MaxResults, string orderfield, string CongregationName, string CemeteryCode, string CemeterySectionName) {
            // orderfield sits at index 3, between MaxResults and CongregationName.
            object[] results = this.Invoke("GetDeceased", new object[] {
                        UserName,
                        HashValue,
                        MaxResults,
                        orderfield,
                        CongregationName,
                        CemeteryCode,
                        CemeterySectionName});
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Argument order is identical to GetDeceased; BeginInvoke relies on that order.
        /// </summary>
        public System.IAsyncResult BeginGetDeceased(string UserName, string HashValue, int MaxResults, string orderfield, string CongregationName, string CemeteryCode, string CemeterySectionName, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetDeceased", new object[] {
                        UserName,
                        HashValue,
                        MaxResults,
                        orderfield,
                        CongregationName,
                        CemeteryCode,
                        CemeterySectionName}, callback, asyncState);
        }
        
        /// <summary>
        /// Rethrows any fault raised during the GetDeceased call.
        /// </summary>
        public string EndGetDeceased(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Takes the widest request: the GetDeceased filters plus DeceasedName as an eighth
        /// element, so a name search can be limited to one congregation, cemetery or section.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.innofactor.com/GetDeceasedByDeceasedName", RequestNamespace="http://www.innofactor.com/", ResponseNamespace="http://www.innofactor.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetDeceasedByDeceasedName(string UserName, string HashValue, int MaxResults, string orderfield, string CongregationName, string CemeteryCode, string CemeterySectionName, string DeceasedName) {
            // DeceasedName is at index 7, after the location filters.
            object[] results = this.Invoke("GetDeceasedByDeceasedName", new object[] {
                        UserName,
                        HashValue,
                        MaxResults,
                        orderfield,
                        CongregationName,
                        CemeteryCode,
                        CemeterySectionName,
                        DeceasedName});
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Eight request arguments, then callback and asyncState, in the same order as the blocking
        /// call.
        /// </summary>
        public System.IAsyncResult BeginGetDeceasedByDeceasedName(string UserName, string HashValue, int MaxResults, string orderfield, string CongregationName, string CemeteryCode, string CemeterySectionName, string DeceasedName, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetDeceasedByDeceasedName", new object[] {
                        UserName,
                        HashValue,
                        MaxResults,
                        orderfield,
                        CongregationName,
                        CemeteryCode,
                        CemeterySectionName,
                        DeceasedName}, callback, asyncState);
        }
        
        /// <summary>
        /// Blocks until GetDeceasedByDeceasedName finishes and returns its string.
        /// </summary>
        public string EndGetDeceasedByDeceasedName(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Has the same signature and element names as GetGraves, including OrderField with that
        /// casing; only the operation name and SOAPAction differ.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.innofactor.com/GetTreatments", RequestNamespace="http://www.innofactor.com/", ResponseNamespace="http://www.innofactor.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetTreatments(string UserName, string HashValue, int MaxResults, string OrderField, string CongregationName, string CemeteryCode, string CemeterySectionName) {
            // Seven values in the GetGraves order.
            object[] results = this.Invoke("GetTreatments", new object[] {
                        UserName,
                        HashValue,
                        MaxResults,
                        OrderField,
                        CongregationName,
                        CemeteryCode,
                        CemeterySectionName});
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Starts GetTreatments in the background; finish it with EndGetTreatments.
        /// </summary>
        public System.IAsyncResult BeginGetTreatments(string UserName, string HashValue, int MaxResults, string OrderField, string CongregationName, string CemeteryCode, string CemeterySectionName, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetTreatments", new object[] {
                        UserName,
                        HashValue,
                        MaxResults,
                        OrderField,
                        CongregationName,
                        CemeteryCode,
                        CemeterySectionName}, callback, asyncState);
        }
        
        /// <summary>
        /// The cast assumes the response's return element is a string.
        /// </summary>
        public string EndGetTreatments(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Addresses one grave area by going down five levels: congregation, cemetery, section,
        /// RowIdentification and GraveIdentification. Each one is sent as its own element after the
        /// MaxResults element.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.innofactor.com/GetGraveAreaInfo", RequestNamespace="http://www.innofactor.com/", ResponseNamespace="http://www.innofactor.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetGraveAreaInfo(string UserName, string HashValue, int MaxResults, string CongregationName, string CemeteryCode, string CemeterySectionName, string RowIdentification, string GraveIdentification) {
            // Eight values; RowIdentification (index 6) and GraveIdentification (index 7) follow
            // the section name.
            object[] results = this.Invoke("GetGraveAreaInfo", new object[] {
                        UserName,
                        HashValue,
                        MaxResults,
                        CongregationName,
                        CemeteryCode,
                        CemeterySectionName,
                        RowIdentification,
                        GraveIdentification});
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// The eight arguments must keep the blocking call's order for positional mapping.
        /// </summary>
        public System.IAsyncResult BeginGetGraveAreaInfo(string UserName, string HashValue, int MaxResults, string CongregationName, string CemeteryCode, string CemeterySectionName, string RowIdentification, string GraveIdentification, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetGraveAreaInfo", new object[] {
                        UserName,
                        HashValue,
                        MaxResults,
                        CongregationName,
                        CemeteryCode,
                        CemeterySectionName,
                        RowIdentification,
                        GraveIdentification}, callback, asyncState);
        }
        
        /// <summary>
        /// Must receive the IAsyncResult returned by BeginGetGraveAreaInfo.
        /// </summary>
        public string EndGetGraveAreaInfo(System.IAsyncResult asyncResult) {
            // Blocks until that request finishes; faults and transport errors are thrown here.
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
    }
}
