/*
 * Stateless view model for BloqueioPage; it passes an empty string to BaseViewModel.
 */
using Dalnolia.Mobile.Base;
using Dalnolia.Mobile.Configuracao;
using Dalnolia.Mobile.IoC;
using Dalnolia.Mobile.Shared;

namespace Dalnolia.Mobile.Bus
{
    public class BloqueioViewModel : BaseViewModel
    {
        public BloqueioViewModel() : base(string.Empty)
        {
        }
    }
}
