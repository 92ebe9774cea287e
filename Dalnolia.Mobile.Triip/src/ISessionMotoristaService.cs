/*
 * Exposes the session start and end as strings, sets the end from a DateTimeOffset, and gives the
 * previous driver.
 */
using Dalnolia.Mobile.OpAssist.Shared;
using System;

namespace Dalnolia.Mobile.Triip
{
    public interface ISessionMotoristaService
    {
        string HoraInicioSessao { get; }

        string HoraFimSessao { get; }

        void SetHoraFimSessao(DateTimeOffset horaFim);

        MotoristaWrapper MotoristaAnterior { get; }
    }
}
