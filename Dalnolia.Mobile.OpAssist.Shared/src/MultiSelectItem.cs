/*
 * A base for items that carry a Selecionado flag, with the flag stored through BindingObject's
 * SetProperty.
 */
namespace Dalnolia.Mobile.OpAssist.Shared
{
    using Dalnolia.Mobile.Base;

    public abstract class MultiSelectItem : BindingObject
    {
        private bool _selecionado;
        public bool Selecionado
        {
            get => _selecionado;
            set => SetProperty(ref _selecionado, value);
        }
    }
}
