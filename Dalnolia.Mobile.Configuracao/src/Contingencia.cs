/*
 * Realm-persisted record of a code, a MatriculaMotorista and a DateTimeOffset, exposed through
 * IContingencia.
 */
using System;
using Dalnolia.Mobile.OpAssist.Shared;
using Realms;

namespace Dalnolia.Mobile.Configuracao
{
    public class Contingencia : RealmObject, IContingencia
    {
        /// <summary>
        /// There is no primary key, so Realm accepts several rows with the same Codigo.
        /// </summary>
        public long Codigo { get; set; }

        public string MatriculaMotorista { get; set; }

        public DateTimeOffset Data { get; set; }
    }

    public interface IContingencia : IBaseModel
    {
        long Codigo { get; set; }

        string MatriculaMotorista { get; set; }

        DateTimeOffset Data { get; set; }
    }
}
