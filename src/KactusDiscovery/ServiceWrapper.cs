/*
 * Builds a WCF client channel to the application server over net.tcp without transport security,
 * and swaps every operation's data contract serializer behaviour for one that also knows object[].
 * The stub server in this document applies the same swap to its own endpoint, so both ends can
 * read object[] nested inside object parameters.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Xml;

namespace KactusDiscovery
{
    // Proxy to the application server at net.tcp://servidor:puerto/, then the contract name without its "I".
    public class ServiceWrapper<T>
    {
        public ServiceWrapper(string servidor, string puerto)
        {
            NetTcpBinding binding = new NetTcpBinding(SecurityMode.None);
            EndpointAddress address = new EndpointAddress("net.tcp://" + servidor + ":" + puerto + "/" + typeof(T).Name.Substring(1));
            ChannelFactory<T> factory = new ChannelFactory<T>(binding, address);
            // Runs before CreateChannel, since the factory reads its operation behaviours when the
            // channel is built.
            KnownTypesOperationBehavior.Apply(factory.Endpoint);
            Channel = factory.CreateChannel();
        }

        public T Channel { get; private set; }
    }

    // Lets every operation carry object[] inside its object parts: Mono's WCF drops the
    // contract's [ServiceKnownType(typeof(object[]))] on synchronous operations.
    public class KnownTypesOperationBehavior : DataContractSerializerOperationBehavior
    {
        public KnownTypesOperationBehavior(OperationDescription operation) : base(operation)
        {
        }

        public static void Apply(ServiceEndpoint endpoint)
        {
            foreach (OperationDescription operation in endpoint.Contract.Operations)
            {
                operation.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                operation.Behaviors.Add(new KnownTypesOperationBehavior(operation));
            }
        }

        public override System.Runtime.Serialization.XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
        {
            return base.CreateSerializer(type, name, ns, WithObjectArray(knownTypes));
        }

        public override System.Runtime.Serialization.XmlObjectSerializer CreateSerializer(Type type, XmlDictionaryString name, XmlDictionaryString ns, IList<Type> knownTypes)
        {
            return base.CreateSerializer(type, name, ns, WithObjectArray(knownTypes));
        }

        private static IList<Type> WithObjectArray(IList<Type> knownTypes)
        {
            // Copies the list, so the one the base class passed in is left as it was.
            List<Type> types = new List<Type>(knownTypes);
            types.Add(typeof(object[]));
            return types;
        }
    }
}
