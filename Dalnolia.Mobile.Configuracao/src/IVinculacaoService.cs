/*
 * Contract to load OperacaoWrapper items from vinculacoes asynchronously and to select the current
 * vinculacao by its long code.
 */
using System.Collections.Generic;
using Dalnolia.Mobile.OpAssist.Shared;
using Realms;
using Xamarin.Forms;
using System.Threading.Tasks;

namespace Dalnolia.Mobile.Configuracao
{
    public interface IVinculacaoService
    {
        Task<IEnumerable<OperacaoWrapper>> GetOperacoesVinculacao();

        void SetCurrentVinculacao(long codigoVinculacao);
    }       
}
