/*
 * VeiculoParameter carries a single Fechar flag. Veiculo is a Realm-stored vehicle record keyed by
 * Codigo, and its Preserve attributes stop the linker from stripping members Realm needs.
 */
using Dalnolia.Mobile.OpAssist.Shared;
using Realms;

namespace Dalnolia.Mobile.Configuracao
{
    public class VeiculoParameter
    {
        public bool Fechar { get; }
        public VeiculoParameter(bool fechar)
        {
            Fechar = fechar;
        }
    }

    [Preserve(AllMembers = true)]
    public class Veiculo : RealmObject, IVeiculo
    {
        [PrimaryKey]
        [Preserve]
        public string Codigo { get; set; }

        [Preserve]
        public string Identificador { get; set; }

        [Preserve]
        public string Placa { get; set; }

        [Preserve]
        public string SerialAvl { get; set; }
    }
}
