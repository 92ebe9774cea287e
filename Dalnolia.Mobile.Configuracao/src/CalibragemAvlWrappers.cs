/*
 * In-memory counterparts used by the calibration view model: base reference values with their
 * registration time, and the collected input of one odometer reading plus a growing sequence of
 * hour-meter readings. The reading types derive from BaseWrapper and store timestamps as long.
 */
using System;
using System.Collections.Generic;
using Dalnolia.Mobile.OpAssist.Shared;

namespace Dalnolia.Mobile.Configuracao
{
    public class CalibracaoAvlBaseWrapper
    {
        public long HodometroBase { get; set; }
        public long HorimetroBase { get; set; }
        public DateTimeOffset DataRegistro { get; set; }
    }

    public class CalibracaoAvlInputWrapper
    {
        public HodometroWrapper HodometroLido { get; set; }
        public IEnumerable<HorimetroWrapper> HorimetrosLidos { get; set; }
    }

    public class HodometroWrapper : BaseWrapper
    {
        public long HodometroLido { get; set; }
        public long DataLeitura { get; set; }
    }

    public class HorimetroWrapper : BaseWrapper
    {
        public long HorimetroLido { get; set; }
        public long DataLeitura { get; set; }
    }
}
