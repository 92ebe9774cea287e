/*
 * Plain data for one entry in the operation list: Id and Cnpj become current on selection, and
 * CodigoVinculacao becomes the current binding.
 */
namespace Dalnolia.Mobile.Configuracao
{
    public class OperacaoWrapper
    {
        public int Id { get; set; }
        public string Descricao { get; set; }
        public string Cnpj { get; set; }
        public long CodigoVinculacao { get; set; }
    }
}
