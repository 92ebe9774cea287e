/*
 * One selectable row of text fields; the view model reads only Servico.
 */
namespace Dalnolia.Mobile.Triip
{
    public class InserirBilheteWrapper
    {
        public string Linha { get; set; }

        public string Codigo { get; set; }

        public string Tipo { get; set; }

        public string Servico { get; set; }
    }
}
