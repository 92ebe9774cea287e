/*
 * Keeps the start and end time of a driver session as text, formatted from the given
 * DateTimeOffset values by the two setters and read back through the getters.
 */
using System;
using Dalnolia.Mobile.OpAssist.Shared;

namespace Dalnolia.Mobile.Triip
{
    public class SessionMotoristaService : ISessionMotoristaService
    {
        private string _horaInicioSessao;
        private string _horaFimSessao;

        public string HoraInicioSessao
        {
            get
            {
                return _horaInicioSessao;
            }
        }

        public string HoraFimSessao
        {
            get
            {
                return _horaFimSessao;
            }
        }

        public MotoristaWrapper MotoristaAnterior { get; }

        public SessionMotoristaService()
        {
        }

        /// <summary>
        /// The format keeps the offset's own clock time to whole seconds and drops both the
        /// fraction of a second and the offset itself.
        /// </summary>
        public void SetHoraInicioSessao(DateTimeOffset horaInicio)
        {
            _horaInicioSessao = horaInicio.ToString("yyyy-MM-ddTHH:mm:ss");
        }

        public void SetHoraFimSessao(DateTimeOffset horaFim)
        {
            _horaFimSessao = horaFim.ToString("yyyy-MM-ddTHH:mm:ss");
        }
    }
}
