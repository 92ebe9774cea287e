// Stand-in for the Realm database package (not served here): the helper interface of hand-woven classes and the schema registry.
using System;
using System.Collections.Generic;

namespace Realms.Weaving
{
    public interface IRealmObjectHelper
    {
        RealmObject CreateInstance();

        void CopyToRealm(RealmObject instance, bool update, bool skipDefaults);

        bool TryGetPrimaryKeyValue(RealmObject instance, out object value);
    }
}

namespace Realms.Schema
{
    public class RealmSchema
    {
        internal static readonly List<Type> DefaultTypes = new List<Type>();

        /// <summary>Records the classes a module declares (its module initializer calls this).</summary>
        public static void AddDefaultTypes(IEnumerable<Type> types)
        {
            lock (DefaultTypes)
                DefaultTypes.AddRange(types);
        }
    }
}
