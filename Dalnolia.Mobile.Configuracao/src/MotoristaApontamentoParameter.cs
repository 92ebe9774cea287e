/*
 * Navigation parameter carrying a driver matrícula, which MotoristaViewModel prefills and
 * validates.
 */
namespace Dalnolia.Mobile.Configuracao
{
    public class MotoristaApontamentoParameter
    {
        public string Matricula { get; }

        public MotoristaApontamentoParameter(
            string matricula)
        {
            Matricula = matricula;
        }
    }
}
