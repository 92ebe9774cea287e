/*
 * Servico is a Realm-persisted record keyed by Codigo. Each stored property reads and writes its
 * private field while the object is unmanaged, and Realm storage once it is managed. Programacoes
 * is a read-only backlink query over Programacao objects whose Servico points here, and it is
 * cached on first read. When the object is added to a Realm, the nested helper's CopyToRealm moves
 * the unmanaged field values (the linked Linha and the TiposServico list) into storage.
 * TryGetPrimaryKeyValue supplies Codigo as the key.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Realms;
using Realms.Weaving;
using Newtonsoft.Json.Converters;

namespace Dalnolia.Mobile.Triip
{
    [Woven(typeof(RealmHelper))]
    [Preserve(AllMembers = true, Conditional = false)]
    public class Servico : RealmObject, IServico, IReflectableType
    {
        /// <summary>
        /// These fields carry the values only while the object is unmanaged; programacoes and
        /// tiposServico also act as caches for the collection getters.
        /// </summary>
        private string codigo;
        private Linha linha;
        private IQueryable<Programacao> programacoes;
        private IList<TipoServico> tiposServico;

        [PrimaryKey]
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
                    // Codigo is the [PrimaryKey], so the managed setter uses the unique-value
                    // setter rather than plain SetStringValue.
                    SetStringValueUnique(nameof(Codigo), value);
                }
            }
        }

        [Preserve]
        [WovenProperty]
        public Linha Linha
        {
            get
            {
                if (IsManaged)
                {
                    return GetObjectValue<Linha>(nameof(Linha));
                }
                else
                {
                    return linha;
                }
            }
            set
            {
                if (!IsManaged)
                {
                    linha = value;
                    RaisePropertyChanged(nameof(Linha));
                }
                else
                {
                    SetObjectValue(nameof(Linha), value);
                }
            }
        }

        [Backlink(nameof(Programacao.Servico))]
        [Preserve]
        [WovenProperty]
        public IQueryable<Programacao> Programacoes
        {
            get
            {
                // The first read caches the collection. A cache built while unmanaged (an empty
                // queryable) would survive being added to a Realm, which is why CopyToRealm resets
                // programacoes to null.
                if (programacoes == null)
                {
                    if (IsManaged)
                    {
                        programacoes = GetBacklinks<Programacao>("Programacoes");
                    }
                    else
                    {
                        programacoes = Enumerable.Empty<Programacao>().AsQueryable();
                    }
                }

                return programacoes;
            }
        }

        [Preserve]
        [WovenProperty]
        public IList<TipoServico> TiposServico
        {
            get
            {
                // This getter caches the same way: an unmanaged object gets a plain List, and
                // CopyToRealm later swaps it for the managed list.
                if (tiposServico == null)
                {
                    if (IsManaged)
                    {
                        tiposServico = GetListValue<TipoServico>(nameof(TiposServico));
                    }
                    else
                    {
                        tiposServico = new List<TipoServico>();
                    }
                }

                return tiposServico;
            }
        }

        public void SetTipoServico(IEnumerable<TipoServico> tipos)
        {
            // Items are appended, not replaced. ToList snapshots tipos before any Add, so passing
            // TiposServico itself does not modify the collection during enumeration. A null tipos
            // throws ArgumentNullException from ToList.
            tipos.ToList().ForEach(t => TiposServico.Add(t));
        }

        [Preserve]
        public Servico()
        {
        }

        public TypeInfo GetTypeInfo()
        {
            return TypeInfoHelper.GetInfo<Servico>();
        }

        private class RealmHelper : IRealmObjectHelper
        {
            public RealmObject CreateInstance()
            {
                return new Servico();
            }

            [Preserve]
            public void CopyToRealm(RealmObject instance, bool update, bool skipDefaults)
            {
                // The cast throws InvalidCastException if the instance is not a Servico.
                var target = (Servico)instance;

                if (target.linha != null)
                {
                    target.Realm.Add(target.linha, update);
                }
                target.Linha = target.linha;
                // This clears a cache possibly built while unmanaged, so the next read of
                // Programacoes returns live backlinks.
                target.programacoes = null;

                // With skipDefaults, a never-populated (null) list is left untouched; otherwise
                // the stored list is rebuilt from the unmanaged one.
                if (!skipDefaults || target.tiposServico != null)
                {
                    var _tiposServico = target.tiposServico;
                    // Nulling the field makes the TiposServico getter fetch the managed list
                    // instead of returning the saved unmanaged List.
                    target.tiposServico = null;
                    // Example: with skipDefaults false and an unmanaged list of 2 items, the
                    // managed list is emptied and then refilled with exactly those 2.
                    if (!skipDefaults) target.TiposServico.Clear();
                    if (_tiposServico != null)
                    {
                        var __tiposServico_count = _tiposServico.Count;
                        for (int __tiposServico_i = 0; __tiposServico_i < __tiposServico_count; ++__tiposServico_i)
                        {
                            // Each item is added to the Realm before it is placed in the managed
                            // list.
                            target.Realm.Add(_tiposServico[__tiposServico_i], update);
                            target.TiposServico.Add(_tiposServico[__tiposServico_i]);
                        }
                    }
                }
            }

            [Preserve]
            public bool TryGetPrimaryKeyValue(RealmObject instance, out object value)
            {
                var target = (Servico)instance;
                // The method always reports a key, taken from Codigo.
                value = target.Codigo;
                return true;
            }

            [Preserve]
            public RealmHelper()
            {
            }
        }
    }
}
