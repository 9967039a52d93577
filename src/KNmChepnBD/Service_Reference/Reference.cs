namespace KNmChepnBD.ServiceReference {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://kactus", ConfigurationName="ServiceReference.IKNmChepnWCF", SessionMode=System.ServiceModel.SessionMode.Required)]
    public interface IKNmChepnWCF {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmChepnWCF/AS_ApplyUpdates", ReplyAction="http://kactus/IKNmChepnWCF/AS_ApplyUpdatesResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmChepnWCF/AS_GetRecords", ReplyAction="http://kactus/IKNmChepnWCF/AS_GetRecordsResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmChepnWCF/AS_DataRequest", ReplyAction="http://kactus/IKNmChepnWCF/AS_DataRequestResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_DataRequest(string ProviderName, object[] Data);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmChepnWCF/AS_GetProviderNames", ReplyAction="http://kactus/IKNmChepnWCF/AS_GetProviderNamesResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetProviderNames();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmChepnWCF/AS_GetParams", ReplyAction="http://kactus/IKNmChepnWCF/AS_GetParamsResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetParams(string ProviderName, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmChepnWCF/AS_RowRequest", ReplyAction="http://kactus/IKNmChepnWCF/AS_RowRequestResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmChepnWCF/AS_Execute", ReplyAction="http://kactus/IKNmChepnWCF/AS_ExecuteResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmChepnWCF/ProgramLogin", ReplyAction="http://kactus/IKNmChepnWCF/ProgramLoginResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmChepnWCF/Generic", ReplyAction="http://kactus/IKNmChepnWCF/GenericResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int Generic(object[] pDataIN, out object[] pDataOUT);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmChepnWCF/BuscarFechaServidor", ReplyAction="http://kactus/IKNmChepnWCF/BuscarFechaServidorResponse")]
        System.DateTime BuscarFechaServidor();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmChepnWCF/ActualizarSalidas", ReplyAction="http://kactus/IKNmChepnWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(string pStCodProg);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmChepnWCF/BuscarPathProgramaArreglo", ReplyAction="http://kactus/IKNmChepnWCF/BuscarPathProgramaArregloResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmChepnWCF/GenerarRMT", ReplyAction="http://kactus/IKNmChepnWCF/GenerarRMTResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int GenerarRMT(object[] pDataIN);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmChepnWCF/AsignaEmpresa", ReplyAction="http://kactus/IKNmChepnWCF/AsignaEmpresaResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void AsignaEmpresa(object[] pDataIN);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmChepnWCF/EjecutarSQL", ReplyAction="http://kactus/IKNmChepnWCF/EjecutarSQLResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmChepnWCF/UpdateNmConch", ReplyAction="http://kactus/IKNmChepnWCF/UpdateNmConchResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int UpdateNmConch(object[] pDataIn, out object[] pDataOut, out string pStError);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmChepnWCF/InsertNmConch", ReplyAction="http://kactus/IKNmChepnWCF/InsertNmConchResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int InsertNmConch(object[] pDataIn, out object[] pDataOut, out string pStError);
    }
}
