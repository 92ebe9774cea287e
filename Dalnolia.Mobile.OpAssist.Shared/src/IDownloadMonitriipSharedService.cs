using System.Threading.Tasks;

namespace Dalnolia.Mobile.OpAssist.Shared
{
    public interface IDownloadMonitriipSharedService
    {
        /// <summary>
        /// Each parameter is an operation id with its company's CNPJ.
        /// </summary>
        Task LoadLinhasAsync(KeyValueParameter<int, string>[] operacoesCnpj);

        Task LoadAtualizacaoLinhasAsync();
    }
}
