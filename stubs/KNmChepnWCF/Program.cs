// Host of the stand-in Kactus application server: mono KNmChepnWCF.exe PORT serves
// IKNmChepnWCF at net.tcp://localhost:PORT/IKNmChepnWCF, NetTcpBinding without security.
// Two behaviours below mend Mono's WCF for the .NET client (see OperacionConObjectArray and ErrorComoFalla).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Threading;
using KNmChepnBD.ServiceReference;

namespace KNmChepnWCF
{
    // Mono ignores [ServiceKnownType(typeof(object[]))]: the serializer of each operation is told here.
    class OperacionConObjectArray : DataContractSerializerOperationBehavior
    {
        public OperacionConObjectArray(OperationDescription pOperacion) : base(pOperacion) { }

        public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
        {
            return new DataContractSerializer(type, name, ns, knownTypes.Concat(new[] { typeof(object[]) }));
        }

        public override XmlObjectSerializer CreateSerializer(Type type, System.Xml.XmlDictionaryString name, System.Xml.XmlDictionaryString ns, IList<Type> knownTypes)
        {
            return new DataContractSerializer(type, name, ns, knownTypes.Concat(new[] { typeof(object[]) }));
        }
    }

    // Mono sends a FaultException as an internal error without RelatesTo, which the .NET client never matches.
    class ErrorComoFalla : IErrorHandler, IServiceBehavior
    {
        public bool HandleError(Exception error)
        {
            return error is FaultException;
        }

        public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
        {
            FaultException l_falla = error as FaultException;
            if (l_falla == null)
            {
                return;
            }
            fault = Message.CreateMessage(version, MessageFault.CreateFault(FaultCode.CreateSenderFaultCode(null), l_falla.Reason),
                "http://www.w3.org/2005/08/addressing/soap/fault");
            fault.Headers.RelatesTo = OperationContext.Current.IncomingMessageHeaders.MessageId;
        }

        public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
            foreach (ChannelDispatcher l_dispatcher in serviceHostBase.ChannelDispatchers)
            {
                l_dispatcher.ErrorHandlers.Add(this);
            }
        }

        public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase, Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters) { }

        public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase) { }
    }

    class Program
    {
        static void Main(string[] args)
        {
            ServiceHost l_host = new ServiceHost(typeof(KNmChepnWCF), new Uri("net.tcp://localhost:" + args[0]));
            ServiceEndpoint l_endpoint = l_host.AddServiceEndpoint(typeof(IKNmChepnWCF), new NetTcpBinding(SecurityMode.None), "IKNmChepnWCF");
            foreach (OperationDescription l_operacion in l_endpoint.Contract.Operations)
            {
                l_operacion.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                l_operacion.Behaviors.Add(new OperacionConObjectArray(l_operacion));
            }
            l_host.Description.Behaviors.Add(new ErrorComoFalla());
            l_host.Open();
            Console.WriteLine("KNmChepnWCF escuchando en " + l_endpoint.Address.Uri);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
