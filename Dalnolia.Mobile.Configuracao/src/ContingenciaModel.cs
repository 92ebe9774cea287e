/*
 * Defines one contingency record in three shapes: a Realm object stored under a string Id primary
 * key, and two BaseWrapper types carrying the same Codigo, MatriculaMotorista and Data. Only
 * ContingenciaResult holds Data as DateTime; the other two keep the offset as DateTimeOffset.
 */
using System;
using Dalnolia.Mobile.OpAssist.Shared;
using Realms;

namespace Dalnolia.Mobile.Configuracao
{
    [Preserve(AllMembers = true)]
    public class Contingencia : RealmObject, IContingencia
    {
        [PrimaryKey]
        [Preserve]
        public string Id { get; set; }

        [Preserve]
        public long Codigo { get; set; }
        
        [Preserve]
        public string MatriculaMotorista { get; set; }
        
        [Preserve]
        public DateTimeOffset Data { get; set; }
    }
    
    public class ContingenciaResult : BaseWrapper
    {
        public long Codigo { get; set; }
        
        public string MatriculaMotorista { get; set; }
        
        public DateTime Data { get; set; }
    }
    
    public class ContingenciaWrapper : BaseWrapper
    {
        public long Codigo { get; set; }

        public string MatriculaMotorista { get; set; }

        public DateTimeOffset Data { get; set; }
    }
}
