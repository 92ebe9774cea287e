/*
 * Lists group chats from IGrupoService and reloads whenever an "IUpdateMensagem" message arrives.
 * Opening a group marks it read, navigates to its messages, and then reloads so the cleared flag
 * is shown.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dalnolia.Mobile.Base;
using Dalnolia.Mobile.Services;
using Xamarin.Forms;

namespace Dalnolia.Mobile.Chat
{
  public class GrupoViewModel : BaseListViewModel<GrupoWrapper>
  {
    private readonly IGrupoService _grupoService;
    private readonly INavigationService _navigationService;

    /// <summary>
    /// True only when DataLoaded is set and Items is empty.
    /// </summary>
    public bool SemGrupos => DataLoaded && !Items.Any();

    public GrupoViewModel(IGrupoService grupoService, INavigationService navigationService)
        : base(Resource.GrupoTitle)
    {
      _grupoService = grupoService;
      _navigationService = navigationService;
      MessagingCenter.Subscribe<IUpdateMensagem>(this, "IUpdateMensagem", (sender) =>
      {
        // The refresh is marshalled onto the main thread instead of running on the sender's
        // thread.
        Device.BeginInvokeOnMainThread(async () =>
        {
          await RefreshDataAsync();
        });
      });
    }

    ~GrupoViewModel()
    {
      MessagingCenter.Unsubscribe<IUpdateMensagem>(this, "IUpdateMensagem");
    }

    protected override async Task<IEnumerable<GrupoWrapper>> GetDataAsync() {
      return _grupoService.Get();
    }

    protected override async Task ExecuteItemClickCommand(GrupoWrapper item)
    {
      _grupoService.MarcarLida(item.Id);
      await _navigationService.NavigateToAsync<MensagemViewModel>(new MensagemParameters(item.Id, item.Descricao));
      await RefreshDataAsync();
    }

    protected override async Task OnDataLoadedAsync()
    {
      await base.OnDataLoadedAsync();
      // SemGrupos is computed and has no setter, so its change notice must be raised by hand after
      // each load.
      RaisePropertyChanged(nameof(SemGrupos));
    }

  }
}
