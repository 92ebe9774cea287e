/*
 * Driver record stored in Realm and keyed by Codigo; Preserve keeps all of its members from being
 * stripped by the linker.
 */
using Dalnolia.Mobile.OpAssist.Shared;
using Realms;

namespace Dalnolia.Mobile.Configuracao
{
    [Preserve(AllMembers = true, Conditional = false)]
    public class Motorista : RealmObject, IMotorista
    {
        [PrimaryKey] public string Codigo { get; set; }
        public string Nome { get; set; }
        public string Cpf { get; set; }
        public string Matricula { get; set; }
    }
}
