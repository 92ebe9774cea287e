/*
 * Extension methods that copy a timetable item into a new object of any type that implements the
 * same interface and has a parameterless constructor. Scalar properties are copied in the object
 * initialiser. Collections pass through the target's Set methods, so how they are stored depends
 * on each implementing type.
 */
namespace Dalnolia.Mobile.Triip
{
    /// <summary>
    /// Copies a downloaded timetable item into a new (unmanaged) object of another type, such as its
    /// Realm class; the caller sets the parent links.
    /// </summary>
    public static class MapeamentoExtensions
    {
        /// <summary>
        /// Only these eight scalar properties are copied; nothing else of the source line carries
        /// over.
        /// </summary>
        public static T GetLinha<T>(this ILinha origem) where T : ILinha, new() =>
            new T
            {
                Codigo = origem.Codigo,
                Cnpj = origem.Cnpj,
                IdOperacao = origem.IdOperacao,
                CodigoInterno = origem.CodigoInterno,
                CodigoAntt = origem.CodigoAntt,
                Origem = origem.Origem,
                Destino = origem.Destino,
                Observacao = origem.Observacao
            };

        public static T GetServico<T>(this IServico origem) where T : IServico, new()
        {
            var servico = new T { Codigo = origem.Codigo };
            // The service types go through SetTipoServico rather than the initialiser, in the same
            // way as the months and timetables in the two methods below.
            servico.SetTipoServico(origem.TiposServico);
            return servico;
        }

        public static T GetProgramacao<T>(this IProgramacao origem) where T : IProgramacao, new()
        {
            var programacao = new T { Codigo = origem.Codigo, Sentido = origem.Sentido };
            programacao.SetMeses(origem.Meses);
            return programacao;
        }

        public static T GetSaida<T>(this ISaida origem) where T : ISaida, new()
        {
            var saida = new T { Dia = origem.Dia };
            saida.SetHorarios(origem.Horarios);
            return saida;
        }
    }
}
