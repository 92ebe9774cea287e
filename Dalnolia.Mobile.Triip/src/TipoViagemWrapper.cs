/*
 * Wraps a trip type for list binding and maps trip codes to it: only "00" counts as Regular.
 */
namespace Dalnolia.Mobile.Triip
{
    public class TipoViagemWrapper
    {
        public const string TipoViagemRegular = "00";

        public TipoViagem TipoViagem { get; set; }

        /// <summary>
        /// Any code other than "00", including null or an empty string, maps to "Extra".
        /// </summary>
        public static string GetTipoViagem(string codigo)
            => codigo == TipoViagemRegular ? TipoViagem.Regular.ToString() : TipoViagem.Extra.ToString();

        public static bool IsViagemRegular(string codigo)
            => codigo == TipoViagemRegular;
    }
}
