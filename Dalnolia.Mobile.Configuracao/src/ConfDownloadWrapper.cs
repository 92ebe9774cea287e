using Dalnolia.Mobile.Base;

namespace Dalnolia.Mobile.Configuracao
{
    /// <summary>
    /// One step of the initial download as shown on screen: its description and its state.
    /// </summary>
    public class ConfDownloadWrapper : BindingObject
    {
        private ConfDownloadState _confState;

        public ConfDownloadWrapper(string descricao)
        {
            Descricao = descricao;
        }

        public string Descricao { get; }

        public ConfDownloadState ConfState
        {
            get => _confState;
            set
            {
                SetProperty(ref _confState, value);
                RaisePropertyChanged(nameof(Complete));
            }
        }

        public bool Complete => ConfState == ConfDownloadState.Success;
    }
}
