/*
 * Contract for ticket handling: loading tickets from the server, listing them as boarding or
 * alighting, and boarding or alighting passengers by id, barcode, or ticket number with a service
 * code.
 */
using Dalnolia.Mobile.OpAssist.Shared;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Dalnolia.Mobile.Triip
{
    public interface IBilheteService
    {
        ResumoEmarqueWrapper GetResumo();

        IEnumerable<BilheteWrapper> GetBilhetes(TipoBilhete tipoBilhete);

        IEnumerable<InserirBilheteWrapper> GetInserirBilhete();

        Task LoadBilhetesFromServer();

        /// <summary>
        /// The params keyword lets one call take several ids; a call with none passes an empty
        /// array.
        /// </summary>
        void EmbarcarPassageiro(params string[] id);

        void DesembarcarPassageiro(params string[] id);

        (string idBilhete, string codigoBilhete, string mensagem) EmbarcarPassagemBarcode(string barCode);

        (string, string) EmbarcarPassagemBilhete(string numeroBilhete, string codigoServico);
    }
}
