/*
 * Driver record with four settable text fields, which MotoristaWrapper implements.
 */
namespace Dalnolia.Mobile.OpAssist.Shared
{
    public interface IMotorista
    {
        string Codigo { get; set; }

        string Nome { get; set; }

        string Cpf { get; set; }

        string Matricula { get; set; }
    }
}
