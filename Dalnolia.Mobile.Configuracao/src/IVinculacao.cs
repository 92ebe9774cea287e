using Dalnolia.Mobile.OpAssist.Shared;

namespace Dalnolia.Mobile.Configuracao
{
    /// <summary>
    /// Kept from Vinculacao.cs, whose class is built from VinculacaoModel.cs (the fuller copy).
    /// </summary>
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
