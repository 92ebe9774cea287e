using Android.App;
using Android.Content;
using Dalnolia.Mobile.IoC;

namespace Dalnolia.Mobile.Plugin.Droid
{
    /// <summary>
    /// Service for accessing local storage located at the internal sandbox of the device
    /// </summary>
    public class LocalStorageService : ILocalStorageService
    {
        private readonly ISharedPreferences _preferences;

        /// <summary>
        /// Registers this service as used in the IoC container
        /// </summary>
        public static void Init()
        {
            IoCContainer.Instance.RegisterSingleton<ILocalStorageService, LocalStorageService>();
        }

        /// <summary>
        /// Create an new instance of the local storage class
        /// </summary>
        public LocalStorageService()
        {
            // The file name is derived from the package name, so each app gets its own preferences
            // file; for package "a.b" it is "a.b.SecureStorage". Private mode keeps it readable
            // only by this app.
            _preferences = Android.App.Application.Context.GetSharedPreferences($"{Android.App.Application.Context.PackageName}.SecureStorage", FileCreationMode.Private);
        }

        /// <inheritdoc cref="ILocalStorageService.this"/>
        public string this[string key]
        {
            get => _preferences.GetString(key, null);
            set
            {
                // Null is never stored; it deletes the key instead, so the getter then returns
                // null.
                if (value is null)
                {
                    Remove(key);
                }
                else
                {
                    var editor = _preferences.Edit();
                    editor.PutString(key, value);
                    // Commit writes synchronously and blocks until the value is on disk, so a read
                    // right after the set sees it.
                    editor.Commit();
                }
            }
        }

        private void Remove(string key)
        {
            // A missing key needs no write, so no editor is opened.
            if (!_preferences.Contains(key))
            {
                return;
            }

            var editor = _preferences.Edit();
            editor.Remove(key);
            editor.Commit();
        }
    }
}
