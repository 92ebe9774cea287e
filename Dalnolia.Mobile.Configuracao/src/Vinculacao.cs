/*
 * Realm-persisted record of one vinculacao: a code, MatriculaMotorista, operation, setor, macro
 * and rota codes, and a visit period described by a code and four strings.
 */
using Dalnolia.Mobile.OpAssist.Shared;
using Realms;

namespace Dalnolia.Mobile.Configuracao
{
    public class Vinculacao : RealmObject, IVinculacao
    {
        /// <summary>
        /// Codigo is not a primary key, so Realm keeps duplicate values as separate rows and cannot
        /// update rows by key.
        /// </summary>
        public long Codigo { get; set; }

        public string MatriculaMotorista { get; set; }

        public long CodigoOperacao { get; set; }

        public long CodigoSetor { get; set; }

        public string CodigoMacro { get; set; }

        public long CodigoRota { get; set; }

        public long CodigoPeriodoVisita { get; set; }

        public string DescricaoPeriodoVisita { get; set; }

        public string PeriodoVisita { get; set; }

        /// <summary>
        /// The start and end of the period are plain strings, so this model does no date parsing or
        /// ordering.
        /// </summary>
        public string InicioPeriodoVisita { get; set; }

        public string FimPeriodoVisita { get; set; }
    }

    public interface IVinculacao : IBaseModel
    {
        long Codigo { get; set; }

        string MatriculaMotorista { get; set; }

        long CodigoOperacao { get; set; }

        long CodigoSetor { get; set; }

        string CodigoMacro { get; set; }

        long CodigoRota { get; set; }

        long CodigoPeriodoVisita { get; set; }

        string DescricaoPeriodoVisita { get; set; }

        string PeriodoVisita { get; set; }

        string InicioPeriodoVisita { get; set; }

        string FimPeriodoVisita { get; set; }
    }
}
