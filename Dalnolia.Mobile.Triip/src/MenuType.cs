/*
 * Menu entries, one for each step, with a single Horario entry for timetables.
 */
namespace Dalnolia.Mobile.Triip
{
    public enum MenuType
    {
        Linha,
        CodigoAutorizacao,
        Destino,
        TipoViagem,
        Horario,
        Resumo
    }
}
