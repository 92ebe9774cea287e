/*
 * Plain holders for a saved start position and first boarding position and time, stored as JSON.
 */
using System;

namespace Dalnolia.Mobile.Triip
{
    public class LocalizacaoInicial
    {
        public double Lat { get; set; }
        public double Lon { get; set; }
    }

    public class LogBilheteEmbarqueInicial
    {
        public double Lat { get; set; }
        public double Lon { get; set; }
        public DateTimeOffset DataEvento { get; set; }
    }
}
