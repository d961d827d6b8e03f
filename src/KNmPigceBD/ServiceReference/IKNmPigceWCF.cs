namespace KNmPigceBD.ServiceReference
{
    using System;
    using System.CodeDom.Compiler;
    using System.ServiceModel;

    [GeneratedCode("System.ServiceModel", "4.0.0.0"), ServiceContract(ConfigurationName="ServiceReference.IKNmPigceWCF", Namespace="http://kactus", SessionMode=SessionMode.Required)]
    public interface IKNmPigceWCF
    {
        [OperationContract(Action="http://kactus/IKNmPigceWCF/AS_ApplyUpdates", ReplyAction="http://kactus/IKNmPigceWCF/AS_ApplyUpdatesResponse"), ServiceKnownType(typeof(object[]))]
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);
        [OperationContract(Action="http://kactus/IKNmPigceWCF/AS_GetRecords", ReplyAction="http://kactus/IKNmPigceWCF/AS_GetRecordsResponse"), ServiceKnownType(typeof(object[]))]
        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData);
        [OperationContract(Action="http://kactus/IKNmPigceWCF/AS_DataRequest", ReplyAction="http://kactus/IKNmPigceWCF/AS_DataRequestResponse"), ServiceKnownType(typeof(object[]))]
        object AS_DataRequest(string ProviderName, object[] Data);
        [OperationContract(Action="http://kactus/IKNmPigceWCF/AS_GetProviderNames", ReplyAction="http://kactus/IKNmPigceWCF/AS_GetProviderNamesResponse")]
        object AS_GetProviderNames();
        [OperationContract(Action="http://kactus/IKNmPigceWCF/AS_GetParams", ReplyAction="http://kactus/IKNmPigceWCF/AS_GetParamsResponse"), ServiceKnownType(typeof(object[]))]
        object AS_GetParams(string ProviderName, ref object OwnerData);
        [OperationContract(Action="http://kactus/IKNmPigceWCF/AS_RowRequest", ReplyAction="http://kactus/IKNmPigceWCF/AS_RowRequestResponse"), ServiceKnownType(typeof(object[]))]
        object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);
        [OperationContract(Action="http://kactus/IKNmPigceWCF/AS_Execute", ReplyAction="http://kactus/IKNmPigceWCF/AS_ExecuteResponse"), ServiceKnownType(typeof(object[]))]
        void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);
        [OperationContract(Action="http://kactus/IKNmPigceWCF/ProgramLogin", ReplyAction="http://kactus/IKNmPigceWCF/ProgramLoginResponse"), ServiceKnownType(typeof(object[]))]
        int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);
        [OperationContract(Action="http://kactus/IKNmPigceWCF/Generic", ReplyAction="http://kactus/IKNmPigceWCF/GenericResponse"), ServiceKnownType(typeof(object[]))]
        int Generic(object[] pDataIN, out object[] pDataOUT);
        [OperationContract(Action="http://kactus/IKNmPigceWCF/BuscarFechaServidor", ReplyAction="http://kactus/IKNmPigceWCF/BuscarFechaServidorResponse")]
        DateTime BuscarFechaServidor();
        [OperationContract(Action="http://kactus/IKNmPigceWCF/ActualizarSalidas", ReplyAction="http://kactus/IKNmPigceWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(string pStCodProg);
        [OperationContract(Action="http://kactus/IKNmPigceWCF/BuscarPathProgramaArreglo", ReplyAction="http://kactus/IKNmPigceWCF/BuscarPathProgramaArregloResponse"), ServiceKnownType(typeof(object[]))]
        void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);
        [OperationContract(Action="http://kactus/IKNmPigceWCF/GenerarRMT", ReplyAction="http://kactus/IKNmPigceWCF/GenerarRMTResponse"), ServiceKnownType(typeof(object[]))]
        int GenerarRMT(object[] pDataIN);
        [OperationContract(Action="http://kactus/IKNmPigceWCF/AsignaEmpresa", ReplyAction="http://kactus/IKNmPigceWCF/AsignaEmpresaResponse"), ServiceKnownType(typeof(object[]))]
        void AsignaEmpresa(object[] pDataIN);
        [OperationContract(Action="http://kactus/IKNmPigceWCF/EjecutarSQL", ReplyAction="http://kactus/IKNmPigceWCF/EjecutarSQLResponse"), ServiceKnownType(typeof(object[]))]
        int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);
    }
}
