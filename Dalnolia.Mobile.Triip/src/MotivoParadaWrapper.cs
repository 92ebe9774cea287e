/*
 * Pairs a stop-reason code with its display text for one list entry.
 */
namespace Dalnolia.Mobile.Triip
{
    public class MotivoParadaWrapper
    {
        public CodigoMotivoParada Id { get; set; }

        public string Descricao { get; set; }
    }
}
