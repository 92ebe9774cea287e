/*
 * Reads the ANTT endpoint from the local Realm store once, at construction. The first Aplicacao
 * identified "MTR" or "MTF" supplies its "EDS" setting as UrlAntt, and sync is allowed only when
 * that URL was found. If neither application exists, UrlAntt stays null and CanExecuteSync stays
 * false.
 */
using System.Linq;
using Dalnolia.Mobile.OpAssist.Shared;

namespace Dalnolia.Mobile.Configuracao
{
    public class ConfiguracaoAntt : BaseService, IConfiguracaoAntt
    {
        public string UrlAntt { get; }

        public string TokenAntt => "<ANTT_TOKEN>";
        
        public bool CanExecuteSync { get; }

        public ConfiguracaoAntt()
        {
            using (var realm = base.GetRealmInstance())
            {
                var flagAplicacao = realm.All<Aplicacao>().FirstOrDefault(w => w.Identificador == "MTR" || w.Identificador == "MTF");
                if (flagAplicacao != null)
                {
                    // UrlAntt stays null, and sync off, if that application has no "EDS" setting.
                    this.UrlAntt = flagAplicacao.Configuracoes.FirstOrDefault(w => w.Key == "EDS")?.Value;
                    this.CanExecuteSync = this.UrlAntt != null;
                }
            }
        }
    }
}
