namespace KNmRhituBD.ServiceReference
{
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://kactus", ConfigurationName="ServiceReference.IKNmRhituWCF", SessionMode=System.ServiceModel.SessionMode.Required)]
    public interface IKNmRhituWCF
    {
        
        // CODEGEN: Generando método de operación del contrato.
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRhituWCF/AS_ApplyUpdates", ReplyAction="http://kactus/IKNmRhituWCF/AS_ApplyUpdatesResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);
        
        // CODEGEN: Generando método de operación del contrato.
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRhituWCF/AS_GetRecords", ReplyAction="http://kactus/IKNmRhituWCF/AS_GetRecordsResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData);
        
        // CODEGEN: Generando método de operación del contrato.
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRhituWCF/AS_DataRequest", ReplyAction="http://kactus/IKNmRhituWCF/AS_DataRequestResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_DataRequest(string ProviderName, object[] Data);
        
        // CODEGEN: Generando método de operación del contrato.
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRhituWCF/AS_GetProviderNames", ReplyAction="http://kactus/IKNmRhituWCF/AS_GetProviderNamesResponse")]
        object AS_GetProviderNames();
        
        // CODEGEN: Generando método de operación del contrato.
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRhituWCF/AS_GetParams", ReplyAction="http://kactus/IKNmRhituWCF/AS_GetParamsResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetParams(string ProviderName, ref object OwnerData);
        
        // CODEGEN: Generando método de operación del contrato.
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRhituWCF/AS_RowRequest", ReplyAction="http://kactus/IKNmRhituWCF/AS_RowRequestResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);
        
        // CODEGEN: Generando método de operación del contrato.
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRhituWCF/AS_Execute", ReplyAction="http://kactus/IKNmRhituWCF/AS_ExecuteResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);
        
        // CODEGEN: Generando método de operación del contrato.
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRhituWCF/ProgramLogin", ReplyAction="http://kactus/IKNmRhituWCF/ProgramLoginResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);
        
        // CODEGEN: Generando método de operación del contrato.
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRhituWCF/Generic", ReplyAction="http://kactus/IKNmRhituWCF/GenericResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int Generic(object[] pDataIN, out object[] pDataOUT);
        
        // CODEGEN: Generando método de operación del contrato.
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRhituWCF/BuscarFechaServidor", ReplyAction="http://kactus/IKNmRhituWCF/BuscarFechaServidorResponse")]
        System.DateTime BuscarFechaServidor();
        
        // CODEGEN: Generando método de operación del contrato.
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRhituWCF/ActualizarSalidas", ReplyAction="http://kactus/IKNmRhituWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(string pStCodProg);
        
        // CODEGEN: Generando método de operación del contrato.
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRhituWCF/BuscarPathProgramaArreglo", ReplyAction="http://kactus/IKNmRhituWCF/BuscarPathProgramaArregloResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);
        
        // CODEGEN: Generando método de operación del contrato.
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRhituWCF/GenerarRMT", ReplyAction="http://kactus/IKNmRhituWCF/GenerarRMTResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int GenerarRMT(object[] pDataIN);
        
        // CODEGEN: Generando método de operación del contrato.
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRhituWCF/AsignaEmpresa", ReplyAction="http://kactus/IKNmRhituWCF/AsignaEmpresaResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void AsignaEmpresa(object[] pDataIN);
        
        // CODEGEN: Generando método de operación del contrato.
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRhituWCF/EjecutarSQL", ReplyAction="http://kactus/IKNmRhituWCF/EjecutarSQLResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);
    }
}
