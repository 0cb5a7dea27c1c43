namespace DalsaBex.GeoWatcher.RouteService {
    
    
    [System.Runtime.Serialization.DataContractAttribute(Name="ManeuverType", Namespace="http://dev.virtualearth.net/webservices/v1/route")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    public enum ManeuverType : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        None = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Unknown = 1,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        DepartStart = 2,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        DepartIntermediateStop = 3,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        DepartIntermediateStopReturning = 4,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        ArriveFinish = 5,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        ArriveIntermediateStop = 6,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        TurnLeft = 7,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        TurnRight = 8,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        TurnBack = 9,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        UTurn = 10,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        TurnToStayLeft = 11,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        TurnToStayRight = 12,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        BearLeft = 13,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        BearRight = 14,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        KeepToStayLeft = 15,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        KeepToStayRight = 16,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        KeepToStayStraight = 17,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        KeepLeft = 18,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        KeepRight = 19,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        KeepStraight = 20,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Take = 21,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        TakeRampLeft = 22,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        TakeRampRight = 23,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        TakeRampStraight = 24,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        KeepOnrampLeft = 25,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        KeepOnrampRight = 26,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        KeepOnrampStraight = 27,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Merge = 28,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Continue = 29,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        RoadNameChange = 30,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        EnterRoundabout = 31,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        ExitRoundabout = 32,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        TurnRightThenTurnRight = 33,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        TurnRightThenTurnLeft = 34,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        TurnRightThenBearRight = 35,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        TurnRightThenBearLeft = 36,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        TurnLeftThenTurnLeft = 37,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        TurnLeftThenTurnRight = 38,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        TurnLeftThenBearLeft = 39,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        TurnLeftThenBearRight = 40,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        BearRightThenTurnRight = 41,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        BearRightThenTurnLeft = 42,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        BearRightThenBearRight = 43,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        BearRightThenBearLeft = 44,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        BearLeftThenTurnLeft = 45,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        BearLeftThenTurnRight = 46,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        BearLeftThenBearRight = 47,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        BearLeftThenBearLeft = 48,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        RampThenHighwayRight = 49,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        RampThenHighwayLeft = 50,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        RampToHighwayStraight = 51,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        EnterThenExitRoundabout = 52,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        BearThenMerge = 53,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        TurnThenMerge = 54,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        BearThenKeep = 55,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Transfer = 56,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Wait = 57,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        TakeTransit = 58,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Walk = 59,
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Name="ItineraryItemHintType", Namespace="http://dev.virtualearth.net/webservices/v1/route")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    public enum ItineraryItemHintType : int {

        [System.Runtime.Serialization.EnumMemberAttribute()]
        PreviousIntersection = 0,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        NextIntersection = 1,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Landmark = 2,
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Name="RouteOptimization", Namespace="http://dev.virtualearth.net/webservices/v1/route")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    public enum RouteOptimization : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        MinimizeTime = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        MinimizeDistance = 1,
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Name="ItineraryWarningSeverity", Namespace="http://dev.virtualearth.net/webservices/v1/route")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    public enum ItineraryWarningSeverity : int {

        [System.Runtime.Serialization.EnumMemberAttribute()]
        None = 0,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        LowImpact = 1,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Minor = 2,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Moderate = 3,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Serious = 4,
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Name="ItineraryWarningType", Namespace="http://dev.virtualearth.net/webservices/v1/route")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    public enum ItineraryWarningType : int {

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Accident = 0,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        AdminDivisionChange = 1,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        BlockedRoad = 2,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        CheckTimetable = 3,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Congestion = 4,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        CountryChange = 5,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        DisabledVehicle = 6,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        GateAccess = 7,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        GetOffTransit = 8,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        GetOnTransit = 9,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        IllegalUTurn = 10,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        MassTransit = 11,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Miscellaneous = 12,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        NoIncident = 13,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        None = 14,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Other = 15,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        OtherNews = 16,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        OtherTrafficIncidents = 17,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        PlannedEvent = 18,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        PrivateRoad = 19,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        RestrictedTurn = 20,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        RoadClosures = 21,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        RoadHazard = 22,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        ScheduledConstruction = 23,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        SeasonalClosures = 24,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Tollbooth = 25,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        TollRoad = 26,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        TrafficFlow = 27,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        UnpavedRoad = 28,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        UnscheduledConstruction = 29,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Weather = 30,
    }
    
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
}
