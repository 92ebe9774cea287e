/*
 * Lists OperacaoWrapper items, either all of them or those derived from given vinculacoes, and
 * sets the current one by id and cnpj.
 */
using System.Collections.Generic;
using Dalnolia.Mobile.OpAssist.Shared;
using Refit;
using Xamarin.Forms;

namespace Dalnolia.Mobile.Configuracao
{
    public interface IOperacaoService
    {
        IEnumerable<OperacaoWrapper> Get();

        IEnumerable<OperacaoWrapper> GetOperacoesVinculacao(IEnumerable<VinculacaoWrapper> vinculacoes);

        void SetCurrent(int id, string cnpj);
    }
}
