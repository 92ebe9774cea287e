/*
 * A Realm-persisted named point of an Enlace with its sequence and distances, where
 * DistanciaPercentual is an int rather than PontoDesvio's double.
 */
using Realms;
using System;

namespace Dalnolia.Mobile.Resumo.Bus
{
    public class PontoOnibus : RealmObject
    {
        public string Id { get; set; } = Guid.NewGuid().ToString();
        public Enlace Enlace { get; set; }
        public long Codigo { get; set; }
        public long CodigoEnlace { get; set; }
        public long CodigoGrupoEntidade { get; set; }
        public string Descricao { get; set; }
        public int Sequencia { get; set; }
        public int Distancia { get; set; }
        public int DistanciaPercentual { get; set; }
    }
}
