/*
 * Stores a route segment through Realm, with the same dual storage as the other woven models:
 * plain backing fields and PropertyChanged while unmanaged, and Realm accessors once the object is
 * in a realm. Besides its scalar columns it holds one forward link to a Linha. It exposes three
 * backlink queries, built from the Itinerario, Desvio and PontoOnibus objects whose Enlace link
 * points here. The nested helper creates instances and copies the fields into the realm when the
 * object is added, adding the Linha first and clearing every cached backlink query so that later
 * reads go to the realm.
 */
using System.Linq;
using System.Reflection;
using System;
using Realms;

namespace Dalnolia.Mobile.Resumo.Bus
{
    [Preserve(AllMembers = true, Conditional = false)]
    [Woven(typeof(Enlace.RealmHelper))]
    public class Enlace : RealmObject, IReflectableType
    {
        /// <summary>
        /// A new GUID string is assigned per instance, so an unmanaged Enlace already has a
        /// non-null Id before anything sets it.
        /// </summary>
        private string _id = Guid.NewGuid().ToString();
        /// <summary>
        /// Forward link that CopyToRealm persists along with this object.
        /// </summary>
        private Linha _linha;

        private long _codigo;

        private long _codigoLinha;

        private long _codigoTerminalInicio;

        private long _codigoTerminalFim;

        private string _identificador;

        private string _descricao;

        /// <summary>
        /// Stored as int, unlike the long identifier columns, and read back through
        /// GetRealmIntegerValue&lt;int&gt;.
        /// </summary>
        private int _distanciaTotalMetros;

        private int _toleranciaChegadaAdiantada;

        private int _toleranciaChegadaAtrasada;

        /// <summary>
        /// The three query fields below cache backlink results; each stays null until first read
        /// and is reset to null by CopyToRealm.
        /// </summary>
        private IQueryable<Itinerario> _itinerarios;

        private IQueryable<Desvio> _desvios;

        private IQueryable<PontoOnibus> _pontosDeOnibus;

        [Preserve]
        public Enlace()
        {
        }

        [Preserve]
        [WovenProperty]
        public string Id
        {
            // Reads the realm column when managed and the backing field otherwise. A value
            // assigned before the object is added reaches storage only when CopyToRealm runs.
            get => IsManaged ? GetStringValue(nameof(Id)) : _id;
            set
            {
                if (IsManaged)
                    SetStringValue(nameof(Id), value);
                else
                {
                    _id = value;
                    // The notification is raised manually only while unmanaged, since only then
                    // does the setter change the field.
                    RaisePropertyChanged(nameof(Id));
                }
            }
        }

        [Preserve]
        [WovenProperty]
        public Linha Linha
        {
            // When managed, the linked Linha comes from the realm and may be null if no link was
            // stored.
            get => IsManaged ? GetObjectValue<Linha>(nameof(Linha)) : _linha;
            set
            {
                if (IsManaged)
                    SetObjectValue(nameof(Linha), value);
                else
                {
                    _linha = value;
                    RaisePropertyChanged(nameof(Linha));
                }
            }
        }

        [Preserve]
        [WovenProperty]
        public long Codigo
        {
            // The cast unwraps the Realm integer returned by the accessor into a plain long.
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
        public long CodigoLinha
        {
            get => IsManaged ? (long)GetRealmIntegerValue<long>(nameof(CodigoLinha)) : _codigoLinha;
            set
            {
                if (IsManaged)
                    SetRealmIntegerValue<long>(nameof(CodigoLinha), value);
                else
                {
                    _codigoLinha = value;
                    RaisePropertyChanged(nameof(CodigoLinha));
                }
            }
        }

        [Preserve]
        [WovenProperty]
        public long CodigoTerminalInicio
        {
            get => IsManaged ? (long)GetRealmIntegerValue<long>(nameof(CodigoTerminalInicio)) : _codigoTerminalInicio;
            set
            {
                if (IsManaged)
                    SetRealmIntegerValue<long>(nameof(CodigoTerminalInicio), value);
                else
                {
                    _codigoTerminalInicio = value;
                    RaisePropertyChanged(nameof(CodigoTerminalInicio));
                }
            }
        }

        [Preserve]
        [WovenProperty]
        public long CodigoTerminalFim
        {
            get => IsManaged ? (long)GetRealmIntegerValue<long>(nameof(CodigoTerminalFim)) : _codigoTerminalFim;
            set
            {
                if (IsManaged)
                    SetRealmIntegerValue<long>(nameof(CodigoTerminalFim), value);
                else
                {
                    _codigoTerminalFim = value;
                    RaisePropertyChanged(nameof(CodigoTerminalFim));
                }
            }
        }

        [Preserve]
        [WovenProperty]
        public string Identificador
        {
            // String columns keep null as a distinct value; CopyToRealm relies on null as the
            // default when skipDefaults is set.
            get => IsManaged ? GetStringValue(nameof(Identificador)) : _identificador;
            set
            {
                if (IsManaged)
                    SetStringValue(nameof(Identificador), value);
                else
                {
                    _identificador = value;
                    RaisePropertyChanged(nameof(Identificador));
                }
            }
        }

        [Preserve]
        [WovenProperty]
        public string Descricao
        {
            get => IsManaged ? GetStringValue(nameof(Descricao)) : _descricao;
            set
            {
                if (IsManaged)
                    SetStringValue(nameof(Descricao), value);
                else
                {
                    _descricao = value;
                    RaisePropertyChanged(nameof(Descricao));
                }
            }
        }

        [Preserve]
        [WovenProperty]
        public int DistanciaTotalMetros
        {
            // Same accessor pattern as the long columns, but typed as int both in the getter and
            // in the setter.
            get => IsManaged ? (int)GetRealmIntegerValue<int>(nameof(DistanciaTotalMetros)) : _distanciaTotalMetros;
            set
            {
                if (IsManaged)
                    SetRealmIntegerValue<int>(nameof(DistanciaTotalMetros), value);
                else
                {
                    _distanciaTotalMetros = value;
                    RaisePropertyChanged(nameof(DistanciaTotalMetros));
                }
            }
        }

        [Preserve]
        [WovenProperty]
        public int ToleranciaChegadaAdiantada
        {
            // Held as an int column like the other tolerance value. Its unit is not defined in
            // this class.
            get => IsManaged ? (int)GetRealmIntegerValue<int>(nameof(ToleranciaChegadaAdiantada)) : _toleranciaChegadaAdiantada;
            set
            {
                if (IsManaged)
                    SetRealmIntegerValue<int>(nameof(ToleranciaChegadaAdiantada), value);
                else
                {
                    _toleranciaChegadaAdiantada = value;
                    RaisePropertyChanged(nameof(ToleranciaChegadaAdiantada));
                }
            }
        }

        [Preserve]
        [WovenProperty]
        public int ToleranciaChegadaAtrasada
        {
            get => IsManaged ? (int)GetRealmIntegerValue<int>(nameof(ToleranciaChegadaAtrasada)) : _toleranciaChegadaAtrasada;
            set
            {
                if (IsManaged)
                    SetRealmIntegerValue<int>(nameof(ToleranciaChegadaAtrasada), value);
                else
                {
                    _toleranciaChegadaAtrasada = value;
                    RaisePropertyChanged(nameof(ToleranciaChegadaAtrasada));
                }
            }
        }

        [Preserve]
        [WovenProperty]
        [Backlink(nameof(Itinerario.Enlace))]
        public IQueryable<Itinerario> Itinerarios
        {
            get
            {
                // Built lazily once and then reused. CopyToRealm clears it so the empty unmanaged
                // result is not kept after the object is added.
                if (_itinerarios == null)
                {
                    if (IsManaged)
                    {
                        // Realm computes this from Itinerario objects whose Enlace property
                        // references this object; nothing is stored on this side.
                        _itinerarios = GetBacklinks<Itinerario>(nameof(Itinerarios));
                    }
                    else
                    {
                        // Without a realm there are no backlinks, so an empty query is returned
                        // instead.
                        _itinerarios = Enumerable.Empty<Itinerario>().AsQueryable();
                    }
                }

                return _itinerarios;
            }
        }

        [Preserve]
        [WovenProperty]
        [Backlink(nameof(Desvio.Enlace))]
        public IQueryable<Desvio> Desvios
        {
            get
            {
                if (_desvios == null)
                {
                    if (IsManaged)
                    {
                        // Lists the Desvio objects whose Enlace link points here;
                        // Desvio.CopyToRealm is one way such links get created.
                        _desvios = GetBacklinks<Desvio>(nameof(Desvios));
                    }
                    else
                    {
                        _desvios = Enumerable.Empty<Desvio>().AsQueryable();
                    }
                }

                return _desvios;
            }
        }

        [Preserve]
        [WovenProperty]
        [Backlink(nameof(PontoOnibus.Enlace))]
        public IQueryable<PontoOnibus> PontosDeOnibus
        {
            get
            {
                if (_pontosDeOnibus == null)
                {
                    if (IsManaged)
                    {
                        // Lists the PontoOnibus objects whose Enlace property references this
                        // object.
                        _pontosDeOnibus = GetBacklinks<PontoOnibus>(nameof(PontosDeOnibus));
                    }
                    else
                    {
                        _pontosDeOnibus = Enumerable.Empty<PontoOnibus>().AsQueryable();
                    }
                }

                return _pontosDeOnibus;
            }
        }

        public TypeInfo GetTypeInfo() => TypeInfoHelper.GetInfo<Enlace>();

        private class RealmHelper : Realms.Weaving.IRealmObjectHelper
        {
            [Preserve]
            public RealmHelper()
            {
            }

            public RealmObject CreateInstance()
            {
                return new Enlace();
            }

            [Preserve]
            public void CopyToRealm(RealmObject instance, bool update, bool skipDefaults)
            {
                // The realm has already taken the object as managed, so the setters below write to
                // the realm while the underscore fields still hold the earlier values.
                var target = (Enlace)instance;

                // With skipDefaults, null strings and zero numbers are not written. For example,
                // _identificador of null is skipped, while _distanciaTotalMetros of 1500 is
                // written; without skipDefaults every field, defaults included, is written.
                if (!skipDefaults || target._id != null)
                    target.Id = target._id;
                // The Linha must be in the same realm before it can be linked, so it is added
                // first, with the same update flag.
                if (target._linha != null)
                    target.Realm.Add(target._linha, update);
                // Assigned even when null, so skipDefaults never prevents clearing the link.
                target.Linha = target._linha;
                if (!skipDefaults || target._codigo != default)
                    target.Codigo = target._codigo;
                if (!skipDefaults || target._codigoLinha != default)
                    target.CodigoLinha = target._codigoLinha;
                if (!skipDefaults || target._codigoTerminalInicio != default)
                    target.CodigoTerminalInicio = target._codigoTerminalInicio;
                if (!skipDefaults || target._codigoTerminalFim != default)
                    target.CodigoTerminalFim = target._codigoTerminalFim;
                if (!skipDefaults || target._identificador != null)
                    target.Identificador = target._identificador;
                if (!skipDefaults || target._descricao != null)
                    target.Descricao = target._descricao;
                if (!skipDefaults || target._distanciaTotalMetros != default)
                    target.DistanciaTotalMetros = target._distanciaTotalMetros;
                if (!skipDefaults || target._toleranciaChegadaAdiantada != default)
                    target.ToleranciaChegadaAdiantada = target._toleranciaChegadaAdiantada;
                if (!skipDefaults || target._toleranciaChegadaAtrasada != default)
                    target.ToleranciaChegadaAtrasada = target._toleranciaChegadaAtrasada;
                // Each cache is cleared so the next read builds a realm backlink query instead of
                // returning the empty query cached while unmanaged.
                target._itinerarios = null;
                target._desvios = null;
                target._pontosDeOnibus = null;
            }

            [Preserve]
            public bool TryGetPrimaryKeyValue(RealmObject instance, out object value)
            {
                // Reports no primary key, so the realm cannot find an existing Enlace by key.
                value = null;
                return false;
            }
        }
    }
}
