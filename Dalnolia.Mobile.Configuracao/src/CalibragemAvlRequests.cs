/*
 * Transport shapes for AVL calibration: a base response with reference odometer and hour-meter
 * values and their registration time, and a request with one odometer reading plus any number of
 * hour-meter readings, each timestamped as a long.
 */
using System;
using System.Collections.Generic;

namespace Dalnolia.Mobile.Configuracao
{
    public class CalibracaoAvlBaseResponse
    {
        public long HodometroBase { get; set; }
        public long HorimetroBase { get; set; }
        public DateTimeOffset DataRegistro { get; set; }
    }

    public class CalibragemAvlRequest
    {
        public HodometroRequest Hodometro { get; set; }
        public IEnumerable<HorimetroRequest> Horimetros { get; set; }
    }

    public class HodometroRequest
    {
        public long HodometroLido { get; set; }
        public long DataLeitura { get; set; }
    }

    public class HorimetroRequest
    {
        public long HorimetroLido { get; set; }
        public long DataLeitura { get; set; }
    }
}
