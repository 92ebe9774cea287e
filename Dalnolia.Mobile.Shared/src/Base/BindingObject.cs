/*
 * INotifyPropertyChanged base whose SetProperty stores a value and raises PropertyChanged only
 * when the value changes.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Dalnolia.Mobile.Base
{
    public abstract class BindingObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// When propertyName is omitted, the compiler fills it with the calling member's name.
        /// </summary>
        protected bool SetProperty<T>(ref T backingStore, T value, [CallerMemberName] string propertyName = "")
        {
            // Uses EqualityComparer<T>.Default, so for reference types without an Equals override
            // only a different instance counts as a change. When equal, nothing is stored or
            // raised and false is returned.
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
                return false;

            backingStore = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
