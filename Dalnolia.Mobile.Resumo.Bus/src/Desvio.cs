/*
 * Stores a deviation record through Realm. While unmanaged, each property reads and writes a
 * private backing field and raises PropertyChanged; once managed, the same properties go straight
 * to the Realm accessors. The nested helper builds instances and, when the object is added to a
 * realm, copies the backing fields into storage, adding the linked Enlace first. Pontos is not a
 * stored column: it lists the PontoDesvio objects whose Desvio link points at this object, and it
 * is cached on first read.
 */
using System.Linq;
using System.Reflection;
using System;
using Realms;

namespace Dalnolia.Mobile.Resumo.Bus
{
    [Preserve(AllMembers = true, Conditional = false)]
    [Woven(typeof(Desvio.RealmHelper))]
    public class Desvio : RealmObject, IReflectableType
    {
        /// <summary>
        /// Each new instance starts with a fresh GUID string, so Id is non-null before persisting
        /// unless a caller sets it to null.
        /// </summary>
        private string _id = Guid.NewGuid().ToString();
        private Enlace _enlace;

        private long _codigo;

        private long _codigoEnlace;

        private long _codigoPontoInicial;

        private long _codigoPontoFinal;

        /// <summary>
        /// Cached backlink query. Null means it has not been built yet, and CopyToRealm clears it
        /// again after the object becomes managed.
        /// </summary>
        private IQueryable<PontoDesvio> _pontos;

        [Preserve]
        public Desvio()
        {
        }

        [Preserve]
        [WovenProperty]
        public string Id
        {
            // IsManaged picks the storage: after the object is added to a realm the backing field
            // is no longer read, so values set before that only survive through CopyToRealm.
            get => IsManaged ? GetStringValue(nameof(Id)) : _id;
            set
            {
                if (IsManaged)
                    SetStringValue(nameof(Id), value);
                else
                {
                    _id = value;
                    // Only the unmanaged branch raises the notification itself, because the
                    // managed branch writes to the realm instead of the field.
                    RaisePropertyChanged(nameof(Id));
                }
            }
        }

        [Preserve]
        [WovenProperty]
        public Enlace Enlace
        {
            // In the managed case this returns the linked Enlace as a realm object, or null when
            // no link is stored.
            get => IsManaged ? GetObjectValue<Enlace>(nameof(Enlace)) : _enlace;
            set
            {
                if (IsManaged)
                    SetObjectValue(nameof(Enlace), value);
                else
                {
                    _enlace = value;
                    RaisePropertyChanged(nameof(Enlace));
                }
            }
        }

        [Preserve]
        [WovenProperty]
        public long Codigo
        {
            // The getter returns a Realm integer wrapper, so the cast turns it back into a plain
            // long. The same pattern is used for each numeric property.
            get => IsManaged ? (long)GetRealmIntegerValue<long>(nameof(Codigo)) : _codigo;
            set
            {
                if (IsManaged)
                    SetRealmIntegerValue<long>(nameof(Codigo), value);
                else
                {
                    _codigo = value;
                    RaisePropertyChanged(nameof(Codigo));
                }
            }
        }

        [Preserve]
        [WovenProperty]
        public long CodigoEnlace
        {
            get => IsManaged ? (long)GetRealmIntegerValue<long>(nameof(CodigoEnlace)) : _codigoEnlace;
            set
            {
                if (IsManaged)
                    SetRealmIntegerValue<long>(nameof(CodigoEnlace), value);
                else
                {
                    _codigoEnlace = value;
                    RaisePropertyChanged(nameof(CodigoEnlace));
                }
            }
        }

        [Preserve]
        [WovenProperty]
        public long CodigoPontoInicial
        {
            get => IsManaged ? (long)GetRealmIntegerValue<long>(nameof(CodigoPontoInicial)) : _codigoPontoInicial;
            set
            {
                if (IsManaged)
                    SetRealmIntegerValue<long>(nameof(CodigoPontoInicial), value);
                else
                {
                    _codigoPontoInicial = value;
                    RaisePropertyChanged(nameof(CodigoPontoInicial));
                }
            }
        }

        [Preserve]
        [WovenProperty]
        public long CodigoPontoFinal
        {
            get => IsManaged ? (long)GetRealmIntegerValue<long>(nameof(CodigoPontoFinal)) : _codigoPontoFinal;
            set
            {
                if (IsManaged)
                    SetRealmIntegerValue<long>(nameof(CodigoPontoFinal), value);
                else
                {
                    _codigoPontoFinal = value;
                    RaisePropertyChanged(nameof(CodigoPontoFinal));
                }
            }
        }

        [Preserve]
        [WovenProperty]
        [Backlink(nameof(PontoDesvio.Desvio))]
        public IQueryable<PontoDesvio> Pontos
        {
            get
            {
                // The query is built once per object state and reused on later reads.
                if (_pontos == null)
                {
                    if (IsManaged)
                    {
                        _pontos = GetBacklinks<PontoDesvio>(nameof(Pontos));
                    }
                    else
                    {
                        // An unmanaged object cannot have backlinks, so it exposes an empty query
                        // until it is added to a realm.
                        _pontos = Enumerable.Empty<PontoDesvio>().AsQueryable();
                    }
                }

                return _pontos;
            }
        }

        public TypeInfo GetTypeInfo() => TypeInfoHelper.GetInfo<Desvio>();

        /// <summary>
        /// Nested helper named by the Woven attribute; it creates instances and moves unmanaged
        /// values into the realm.
        /// </summary>
        private class RealmHelper : Realms.Weaving.IRealmObjectHelper
        {
            [Preserve]
            public RealmHelper()
            {
            }

            public RealmObject CreateInstance()
            {
                return new Desvio();
            }

            [Preserve]
            public void CopyToRealm(RealmObject instance, bool update, bool skipDefaults)
            {
                var target = (Desvio)instance;

                // With skipDefaults set, a field still holding its default (null or 0) is not
                // written. For example, _codigo of 0 leaves the stored Codigo untouched, while 7
                // is written; without skipDefaults every field is written.
                if (!skipDefaults || target._id != null)
                    target.Id = target._id;
                // The related Enlace is added to the same realm before the link is set, so the
                // property receives a managed object.
                if (target._enlace != null)
                    target.Realm.Add(target._enlace, update);
                target.Enlace = target._enlace;
                if (!skipDefaults || target._codigo != default)
                    target.Codigo = target._codigo;
                if (!skipDefaults || target._codigoEnlace != default)
                    target.CodigoEnlace = target._codigoEnlace;
                if (!skipDefaults || target._codigoPontoInicial != default)
                    target.CodigoPontoInicial = target._codigoPontoInicial;
                if (!skipDefaults || target._codigoPontoFinal != default)
                    target.CodigoPontoFinal = target._codigoPontoFinal;
                // Clearing the cache drops the empty unmanaged query, so the next read of Pontos
                // asks the realm for real backlinks.
                target._pontos = null;
            }

            [Preserve]
            public bool TryGetPrimaryKeyValue(RealmObject instance, out object value)
            {
                // Always reports that there is no primary key, so this type is never looked up or
                // matched by key.
                value = null;
                return false;
            }
        }
    }
}
