/*
 * Groups the values of a baixa: the start date both as a DateTime and as a string, the
 * KeyPedidoBaixa, and the SerialAvlBaixa serial.
 */
using System;

namespace Dalnolia.Mobile.Apontamento
{
    public class ParametroBaixaApontamento
    {
        public DateTime DataInicioBaixa { get; set; }

        public string KeyPedidoBaixa { get; set; }

        public string SerialAvlBaixa { get; set; }

        public string DataInicioBaixaStr { get; set; }
    }
}
