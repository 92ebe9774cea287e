/*
 * Read-write shape of a line: its codes (plain, internal and Antt), its Cnpj, operation id,
 * origin, destination and a free-text note.
 */
namespace Dalnolia.Mobile.Triip
{
    public interface ILinha 
    {
        string Codigo { get; set; }

        string Cnpj { get; set; }

        int IdOperacao { get; set; }
        
        string CodigoInterno { get; set; }

        string CodigoAntt { get; set; }

        string Origem { get; set; }

        string Destino { get; set; }

        string Observacao { get; set; }
    }
}
