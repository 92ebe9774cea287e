using System;
using Dalnolia.Mobile.OpAssist.Shared;

namespace Dalnolia.Mobile.Configuracao
{
    /// <summary>
    /// Kept from Contingencia.cs, whose class is built from ContingenciaModel.cs (the fuller copy).
    /// </summary>
    public interface IContingencia : IBaseModel
    {
        long Codigo { get; set; }

        string MatriculaMotorista { get; set; }

        DateTimeOffset Data { get; set; }
    }
}
