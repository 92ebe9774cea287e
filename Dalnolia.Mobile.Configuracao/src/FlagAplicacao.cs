using Realms;

namespace Dalnolia.Mobile.Configuracao
{
    /// <summary>
    /// One key/value setting of an application (e.g. "CNE" the company CNPJ, "EDS" the ANTT address).
    /// </summary>
    public class FlagAplicacao : RealmObject
    {
        public string Key { get; set; }

        public string Value { get; set; }
    }
}
