using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel.Description;

namespace KactusDiscovery
{
    /// <summary>
    /// Serializador de una operacion que incluye los ServiceKnownType de la operacion: Mono no se los pasa
    /// en las operaciones sincronas, y sin ellos un object[] en un valor de tipo object no cruza el canal.
    /// </summary>
    public class TiposConocidos : DataContractSerializerOperationBehavior
    {
        private OperationDescription g_operacion;

        public TiposConocidos(OperationDescription pOperacion) : base(pOperacion)
        {
            g_operacion = pOperacion;
        }

        /// <summary>Pone este serializador en cada operacion del contrato (cliente o servicio)</summary>
        public static void Aplicar(ContractDescription pContrato)
        {
            // Client and host must both call this on their contract so that each side serializes
            // with the same known types.
            foreach (OperationDescription operacion in pContrato.Operations)
            {
                // Removing the default behavior first leaves this one as the only serializer
                // builder for the operation.
                operacion.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                operacion.Behaviors.Add(new TiposConocidos(operacion));
            }
        }

        public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
        {
            // Union keeps the types passed in, adds the operation's ServiceKnownType list and
            // drops duplicates.
            return base.CreateSerializer(type, name, ns, knownTypes.Union(g_operacion.KnownTypes).ToList());
        }
    }
}
