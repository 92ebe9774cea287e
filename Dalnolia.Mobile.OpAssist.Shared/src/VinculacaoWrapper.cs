using System.Collections.Generic;

namespace Dalnolia.Mobile.OpAssist.Shared
{
    /// <summary>
    /// A driver's binding to an operation, sector, macro and route in a visit period.
    /// </summary>
    public class VinculacaoWrapper : BaseWrapper
    {
        public long Codigo { get; set; }

        public string MatriculaMotorista { get; set; }

        public long CodigoOperacao { get; set; }

        public long CodigoSetor { get; set; }

        public string CodigoMacro { get; set; }

        public long CodigoRota { get; set; }

        public long CodigoPeriodoVisita { get; set; }

        public string DescricaoPeriodoVisita { get; set; }

        public string DescricaoOperacao { get; set; }

        public string DescricaoSetor { get; set; }

        public string DescricaoRota { get; set; }

        public string PeriodoVisita { get; set; }

        /// <summary>
        /// Times of day as text, such as "08:30".
        /// </summary>
        public string InicioPeriodoVisita { get; set; }

        public string FimPeriodoVisita { get; set; }

        /// <summary>
        /// Days as DayOfWeek numbers, Sunday being 0.
        /// </summary>
        public IList<int> DiasDaSemana { get; set; }

        public IList<string> Coletores { get; set; }

        public IList<RotaWrapper> CodigosRota { get; set; }
    }
}
