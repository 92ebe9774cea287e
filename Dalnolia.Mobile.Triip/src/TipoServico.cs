/*
 * TipoServico is a Realm-persisted service type with Codigo and Descricao. Each property is held
 * in a field while unmanaged and in Realm storage once managed. It has no primary key, so
 * TryGetPrimaryKeyValue reports none. When the object is added, its helper's CopyToRealm writes
 * the field values into storage, as happens for each entry of Servico.TiposServico.
 */
using System.Reflection;
using Realms;
using Realms.Weaving;

namespace Dalnolia.Mobile.Triip
{
    [Preserve(AllMembers = true, Conditional = false)]
    [Woven(typeof(RealmHelper))]
    public class TipoServico : RealmObject, ITipoServico, IReflectableType
    {
        private string codigo;
        private string descricao;

        [Preserve]
        [WovenProperty]
        public string Codigo
        {
            get
            {
                if (IsManaged)
                {
                    return GetStringValue(nameof(Codigo));
                }
                else
                {
                    return codigo;
                }
            }
            set
            {
                if (!IsManaged)
                {
                    codigo = value;
                    RaisePropertyChanged(nameof(Codigo));
                }
                else
                {
                    // Codigo is not a primary key here, so the plain setter is used and duplicate
                    // codes are allowed.
                    SetStringValue(nameof(Codigo), value);
                }
            }
        }

        [Preserve]
        [WovenProperty]
        public string Descricao
        {
            get
            {
                if (IsManaged)
                {
                    return GetStringValue(nameof(Descricao));
                }
                else
                {
                    return descricao;
                }
            }
            set
            {
                if (!IsManaged)
                {
                    descricao = value;
                    RaisePropertyChanged(nameof(Descricao));
                }
                else
                {
                    SetStringValue(nameof(Descricao), value);
                }
            }
        }

        [Preserve]
        public TipoServico()
        {
        }

        public TypeInfo GetTypeInfo()
        {
            return TypeInfoHelper.GetInfo<TipoServico>();
        }

        private class RealmHelper : IRealmObjectHelper
        {
            public RealmObject CreateInstance()
            {
                return new TipoServico();
            }

            [Preserve]
            public void CopyToRealm(RealmObject instance, bool update, bool skipDefaults)
            {
                var target = (TipoServico)instance;
                // With skipDefaults, null fields are skipped and the stored defaults are kept;
                // otherwise both fields are written, including nulls. Example: codigo "A",
                // descricao null and skipDefaults true writes only Codigo.
                if (!skipDefaults || target.codigo != null) target.Codigo = target.codigo;
                if (!skipDefaults || target.descricao != null) target.Descricao = target.descricao;
            }
            [Preserve]
            public bool TryGetPrimaryKeyValue(RealmObject instance, out object value)
            {
                // The class has no [PrimaryKey] property, so no key value exists and false tells
                // the caller so.
                value = null;
                return false;
            }

            [Preserve]
            public RealmHelper()
            {
            }
        }
    }
}
