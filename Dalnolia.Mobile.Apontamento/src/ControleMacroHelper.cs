/*
 * Generates the next control code from a per-day counter kept in the status service, and saves the
 * date, the counter and the resulting code on every call.
 */
using System;

namespace Dalnolia.Mobile.Apontamento
{
    public class ControleMacroHelper : IControleHelper
    {
        private readonly IApontamentoStatusService _apontamentoStatusService;

        public ControleMacroHelper(IApontamentoStatusService apontamentoStatusService)
        {
            _apontamentoStatusService = apontamentoStatusService;
        }

        public string GerarCampoControle()
        {
            var dataControle = _apontamentoStatusService.DataControle;
            // An unset counter starts from zero; stored text that is not a number makes int.Parse
            // throw.
            var contadorControle = !string.IsNullOrEmpty(_apontamentoStatusService.ContadorControle) ? int.Parse(_apontamentoStatusService.ContadorControle) : 0;

            var newDataControle = DateTimeOffset.Now.ToString("yyMMdd");

            // A change in local date resets the counter, so the first code of each day ends in 01.
            if(newDataControle != dataControle)
            {
                contadorControle = 0;
                _apontamentoStatusService.SetDataControle(newDataControle);
            }

            contadorControle++;
            _apontamentoStatusService.SetContadorControle(contadorControle.ToString());

            // With counter 3 the code is MB, the yyMMdd text, then 03. PadLeft only pads, so
            // counter 123 gives a three-digit suffix.
            var controleAtual = $"MB{newDataControle}{contadorControle.ToString().PadLeft(2, '0')}";
            _apontamentoStatusService.SetControleAtual(controleAtual);

            return controleAtual;
        }
    }
}
