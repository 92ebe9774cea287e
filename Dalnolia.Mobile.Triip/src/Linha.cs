/*
 * Stores a line in a Realm database and carries the same fields as the API's line records. Each
 * woven property reads and writes its private field while the object is unmanaged, and goes to the
 * Realm store once the object is managed. When Realm adds the object, the nested RealmHelper's
 * CopyToRealm pushes the field values through those same properties, and TryGetPrimaryKeyValue
 * reports Codigo as the key. Servicos is not stored on this object: it is the set of Servico
 * objects whose Linha property points here, which Realm resolves as a backlink.
 */
using Realms;
using Realms.Weaving;
using System.Linq;
using System.Reflection;

namespace Dalnolia.Mobile.Triip
{
    [Preserve(AllMembers = true)]
    [Woven(typeof(Linha.RealmHelper))]
    public class Linha : RealmObject, ILinha, IReflectableType
    {
        private string codigo;
        private string codigo_antt;
        private string origem;
        private string destino;
        private string codigo_interno;
        private string observacao;
        private string cnpj;
        private int id_operacao;
        /// <summary>
        /// Cached Servicos query. It stays empty while the object is unmanaged and is replaced by
        /// the live backlink query after CopyToRealm clears it.
        /// </summary>
        private IQueryable<Servico> servicos;

        [Preserve, WovenProperty]
        [PrimaryKey]
        public string Codigo
        {
            get { return IsManaged ? GetStringValue(nameof(Codigo)) : codigo; }
            // Codigo is the primary key, so the managed setter uses the unique-value path instead
            // of SetStringValue.
            set { if (!IsManaged) { codigo = value; RaisePropertyChanged(nameof(Codigo)); } else { SetStringValueUnique(nameof(Codigo), value); } }
        }

        [Preserve, WovenProperty]
        public string CodigoAntt
        {
            get { return IsManaged ? GetStringValue(nameof(CodigoAntt)) : codigo_antt; }
            set { if (!IsManaged) { codigo_antt = value; RaisePropertyChanged(nameof(CodigoAntt)); } else { SetStringValue(nameof(CodigoAntt), value); } }
        }

        [Preserve, WovenProperty]
        public string Origem
        {
            get { return IsManaged ? GetStringValue(nameof(Origem)) : origem; }
            set { if (!IsManaged) { origem = value; RaisePropertyChanged(nameof(Origem)); } else { SetStringValue(nameof(Origem), value); } }
        }

        [Preserve, WovenProperty]
        public string Destino
        {
            get { return IsManaged ? GetStringValue(nameof(Destino)) : destino; }
            set { if (!IsManaged) { destino = value; RaisePropertyChanged(nameof(Destino)); } else { SetStringValue(nameof(Destino), value); } }
        }

        [Preserve, WovenProperty]
        public string CodigoInterno
        {
            get { return IsManaged ? GetStringValue(nameof(CodigoInterno)) : codigo_interno; }
            set { if (!IsManaged) { codigo_interno = value; RaisePropertyChanged(nameof(CodigoInterno)); } else { SetStringValue(nameof(CodigoInterno), value); } }
        }

        [Preserve, WovenProperty]
        public string Observacao
        {
            get { return IsManaged ? GetStringValue(nameof(Observacao)) : observacao; }
            set { if (!IsManaged) { observacao = value; RaisePropertyChanged(nameof(Observacao)); } else { SetStringValue(nameof(Observacao), value); } }
        }

        [Preserve, WovenProperty]
        public string Cnpj
        {
            get { return IsManaged ? GetStringValue(nameof(Cnpj)) : cnpj; }
            set { if (!IsManaged) { cnpj = value; RaisePropertyChanged(nameof(Cnpj)); } else { SetStringValue(nameof(Cnpj), value); } }
        }

        [Preserve, WovenProperty]
        public int IdOperacao
        {
            // Realm hands back its integer wrapper, which is cast to int here.
            get { return IsManaged ? (int)GetRealmIntegerValue<int>(nameof(IdOperacao)) : id_operacao; }
            set { if (!IsManaged) { id_operacao = value; RaisePropertyChanged(nameof(IdOperacao)); } else { SetRealmIntegerValue<int>(nameof(IdOperacao), value); } }
        }

        public string Descricao
        {
            // Computed and not persisted. With Origem "A", Destino "B" and Observacao "X" the
            // result is "A - B - X"; a null or empty Observacao drops the last part and gives "A -
            // B".
            get { return this.Origem + " - " + this.Destino + (!string.IsNullOrEmpty(this.Observacao) ? " - " + this.Observacao : ""); }
        }

        [Preserve, WovenProperty, Backlink("Linha")]
        public IQueryable<Servico> Servicos
        {
            get
            {
                if (servicos == null)
                {
                    // Built once per instance and cached, so an unmanaged Linha reports an empty
                    // query until CopyToRealm resets the cache.
                    servicos = IsManaged ? GetBacklinks<Servico>(nameof(Servicos)) : Enumerable.Empty<Servico>().AsQueryable();
                }
                return servicos;
            }
        }

        [Preserve]
        public Linha()
        {
        }

        public TypeInfo GetTypeInfo() => TypeInfoHelper.GetInfo<Linha>();

        private class RealmHelper : IRealmObjectHelper
        {
            public RealmObject CreateInstance() => new Linha();

            [Preserve]
            public void CopyToRealm(RealmObject instance, bool update, bool skipDefaults)
            {
                var target = (Linha)instance;

                // With skipDefaults, null strings and an IdOperacao of 0 are left out of the
                // store; otherwise every listed field is written. Codigo is not in this list,
                // because the key is reported through TryGetPrimaryKeyValue.
                if (!skipDefaults || target.cnpj != null) target.Cnpj = target.cnpj;
                if (!skipDefaults || target.codigo_antt != null) target.CodigoAntt = target.codigo_antt;
                if (!skipDefaults || target.codigo_interno != null) target.CodigoInterno = target.codigo_interno;
                if (!skipDefaults || target.id_operacao != 0) target.IdOperacao = target.id_operacao;
                if (!skipDefaults || target.origem != null) target.Origem = target.origem;
                if (!skipDefaults || target.destino != null) target.Destino = target.destino;
                if (!skipDefaults || target.observacao != null) target.Observacao = target.observacao;
                // Drops the cached unmanaged query so the next Servicos read builds the managed
                // backlink query.
                target.servicos = null;
            }

            [Preserve]
            public bool TryGetPrimaryKeyValue(RealmObject instance, out object value)
            {
                var target = (Linha)instance;

                value = target.Codigo;
                // Every Linha has a key, so this returns true even when Codigo is null.
                return true;
            }

            [Preserve]
            public RealmHelper()
            {
            }
        }
    }
}
