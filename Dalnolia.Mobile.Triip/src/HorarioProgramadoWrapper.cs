/*
 * Pairs one departure time with the codes of every programming sharing it.
 */
namespace Dalnolia.Mobile.Triip
{
    public class HorarioProgramadoWrapper
    {
        public string[] CodigosProgramacoes { get; set; }

        public string Horario { get; set; }
    }
}
