/*
 * Plain data shapes for trips: the trip in execution, a line's ticket update date, and a titled
 * display item.
 */
using System;

namespace Dalnolia.Mobile.Triip
{
    public class ViagemEmExecucao
    {
        public string[] Programacoes { get; set; }
        public string[] Servicos { get; set; }
        public string TipoViagem { get; set; }
        public string CodigoAntt { get; set; }
        public DateTimeOffset DataHoraViagem { get; set; }
        public string GuidViagem { get; set; }
    }

    public class LinhaAtualizacaoBilhete
    {
        public string Linha { get; set; }
        /// <summary>
        /// A DateTime, unlike the trip's DateTimeOffset, so it carries no offset.
        /// </summary>
        public DateTime DataAtualizacao { get; set; }
    }

    public class ViagemEmExecucaoWrapper
    {
        public string Title { get; set; }
        public string Descricao { get; set; }
        public string GuidViagem { get; set; }
    }
}
