using Realms;

namespace Dalnolia.Mobile.Apontamento
{
    public static class Configuration
    {
        // Major version should be increased each time changes are made to the schema
        // so that existing Realm files are migrated (https://realm.io/docs/xamarin/latest/#migrations)
        public static ulong SchemaVersion;

        /// <summary>
        /// Returns a new configuration on each call, built from whatever SchemaVersion holds at
        /// that moment. Set SchemaVersion before the first Realm is opened.
        /// </summary>
        public static RealmConfiguration GetRealmConfiguration()
        {
            return new RealmConfiguration
            {
                SchemaVersion = SchemaVersion
            };
        }
    }
}
