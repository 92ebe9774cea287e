/*
 * Abstract bases that hold the fields of IMotorista and IVeiculo as plain properties.
 */
using Dalnolia.Mobile.OpAssist.Shared;

namespace Dalnolia.Mobile.Configuracao
{
    public abstract class MotoristaBase : IMotorista
    {
        /// <summary>
        /// Virtual so that a subclass can supply its own code.
        /// </summary>
        public virtual string Codigo { get; set; }

        public string Nome { get; set; }

        public string Cpf { get; set; }

        public string Matricula { get; set; }
    }

    public abstract class BaseVeiculo : IVeiculo
    {
        public virtual string Codigo { get; set; }

        public string Identificador { get; set; }

        public string Placa { get; set; }

        public string SerialAvl { get; set; }
    }
}
