namespace DalsaBex.GeoWatcher.PlatformServices {
    
    
    [System.Runtime.Serialization.DataContractAttribute(Name="AuthenticationResultCode", Namespace="http://dev.virtualearth.net/webservices/v1/common")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    public enum AuthenticationResultCode : int {

        [System.Runtime.Serialization.EnumMemberAttribute()]
        None = 0,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        NoCredentials = 1,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        ValidCredentials = 2,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        InvalidCredentials = 3,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        CredentialsExpired = 4,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        NotAuthorized = 7,
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Name="Confidence", Namespace="http://dev.virtualearth.net/webservices/v1/common")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    public enum Confidence : int {

        [System.Runtime.Serialization.EnumMemberAttribute()]
        High = 0,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Medium = 1,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Low = 2,
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Name="DistanceUnit", Namespace="http://dev.virtualearth.net/webservices/v1/common")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    public enum DistanceUnit : int {

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Kilometer = 0,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Mile = 1,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://dev.virtualearth.net/webservices/v1/geocode/contracts", ConfigurationName="PlatformServices.IGeocodeService")]
    public interface IGeocodeService {
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://dev.virtualearth.net/webservices/v1/geocode/contracts/IGeocodeService/Ge" +
            "ocode", ReplyAction="http://dev.virtualearth.net/webservices/v1/geocode/contracts/IGeocodeService/Ge" +
            "ocodeResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(DalsaBex.GeoWatcher.PlatformServices.ResponseSummary), Action="http://dev.virtualearth.net/webservices/v1/geocode/contracts/IGeocodeService/Ge" +
            "ocodeResponseSummaryFault", Name="ResponseSummary", Namespace="http://dev.virtualearth.net/webservices/v1/common")]
        System.IAsyncResult BeginGeocode(DalsaBex.GeoWatcher.PlatformServices.GeocodeRequest request, System.AsyncCallback callback, object asyncState);
        
        DalsaBex.GeoWatcher.PlatformServices.GeocodeResponse EndGeocode(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://dev.virtualearth.net/webservices/v1/geocode/contracts/IGeocodeService/Re" +
            "verseGeocode", ReplyAction="http://dev.virtualearth.net/webservices/v1/geocode/contracts/IGeocodeService/Re" +
            "verseGeocodeResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(DalsaBex.GeoWatcher.PlatformServices.ResponseSummary), Action="http://dev.virtualearth.net/webservices/v1/geocode/contracts/IGeocodeService/Re" +
            "verseGeocodeResponseSummaryFault", Name="ResponseSummary", Namespace="http://dev.virtualearth.net/webservices/v1/common")]
        System.IAsyncResult BeginReverseGeocode(DalsaBex.GeoWatcher.PlatformServices.ReverseGeocodeRequest request, System.AsyncCallback callback, object asyncState);
        
        DalsaBex.GeoWatcher.PlatformServices.GeocodeResponse EndReverseGeocode(System.IAsyncResult result);
    }
}
