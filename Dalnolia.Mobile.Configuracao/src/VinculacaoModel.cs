/*
 * Defines a Vinculacao record in two shapes: a Realm object stored under a string Id primary key,
 * and a BaseWrapper result type with the same codes and descriptions. The shapes differ in types:
 * InicioPeriodoVisita and FimPeriodoVisita are strings in the stored object but TimeSpan in the
 * result, and the two lists are get-only IList in the stored object but settable IEnumerable in
 * the result.
 */
using System;
using System.Collections.Generic;
using Dalnolia.Mobile.OpAssist.Shared;
using Realms;

namespace Dalnolia.Mobile.Configuracao
{
    /// <summary>
    /// Preserve with AllMembers keeps the class members from being stripped when the app is linked.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class Vinculacao : RealmObject, IVinculacao
    {
        /// <summary>
        /// The string Id, not Codigo, is the Realm primary key, so two stored objects may share a
        /// Codigo but not an Id.
        /// </summary>
        [PrimaryKey]
        [Preserve]
        public string Id { get; set; }
        
        [Preserve]
        public long Codigo { get; set; }
        
        [Preserve]
        public string MatriculaMotorista { get; set; }
        
        [Preserve]
        public long CodigoOperacao { get; set; }
        
        [Preserve]
        public long CodigoSetor { get; set; }
        
        [Preserve]
        public string CodigoMacro { get; set; }
        
        [Preserve]
        public long CodigoRota { get; set; }
        
        [Preserve]
        public long CodigoPeriodoVisita { get; set; }
        
        [Preserve]
        public string DescricaoPeriodoVisita { get; set; }
        
        [Preserve]
        public string DescricaoOperacao { get; set; }
        
        [Preserve]
        public string DescricaoSetor { get; set; }
    
        [Preserve]
        public string DescricaoRota { get; set; }
        
        [Preserve]
        public string PeriodoVisita { get; set; }

        [Preserve]
        public string InicioPeriodoVisita { get; set; }
        
        [Preserve]
        public string FimPeriodoVisita { get; set; }
        
        /// <summary>
        /// Realm list properties are declared get-only: Realm supplies the list, so values are
        /// added to it rather than assigned, and copying from VinculacaoResult.DiasDaSemana means
        /// adding each item.
        /// </summary>
        [Preserve]
        public IList<int> DiasDaSemana { get; }

        [Preserve]
        public IList<string> Coletores  { get; }
    }
    
    public class VinculacaoResult : BaseWrapper
    {
        public long Codigo { get; set; }
        
        public string MatriculaMotorista { get; set; }
     
        public long CodigoOperacao { get; set; }

        public long CodigoSetor { get; set; }
        
        public string CodigoMacro { get; set; }
        
        public long CodigoRota { get; set; }
        
        public long CodigoPeriodoVisita { get; set; }
        
        public string DescricaoPeriodoVisita { get; set; }
        
        public string DescricaoOperacao { get; set; }

        public string DescricaoSetor { get; set; }
        
        public string DescricaoRota { get; set; }
        
        public string PeriodoVisita { get; set; }

        public TimeSpan InicioPeriodoVisita { get; set; }
        
        public TimeSpan FimPeriodoVisita { get; set; }
        
        public IEnumerable<int> DiasDaSemana { get; set; }

        public IEnumerable<string> Coletores  { get; set; }
    }
}
