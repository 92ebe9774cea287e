/*
 * Contract for getting a ResumoWrapper and for the LoadTrocaEnlace and LoadPrevisaoChegada
 * asynchronous loads.
 */
using System.Threading.Tasks;

namespace Dalnolia.Mobile.Resumo.Bus
{
    public interface IResumoService
    {
        Task<ResumoWrapper> GetAsync();
        Task LoadTrocaEnlaceAsync();
        Task LoadPrevisaoChegadaAsync();
    }
}
