/*
 * Plain settable driver record. OpAssistUserSessionService stores it as JSON under the current and
 * previous driver keys.
 */
namespace Dalnolia.Mobile.OpAssist.Shared
{
    public class MotoristaWrapper : IMotorista
    {
        public string Codigo { get; set; }

        public string Nome { get; set; }

        public string Cpf { get; set; }

        public string Matricula { get; set; }
    }
}
