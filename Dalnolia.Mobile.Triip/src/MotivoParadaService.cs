/*
 * Builds the stop-reason list shown to the user from the CodigoMotivoParada enum, pairing each
 * value with the text of its Description attribute. Values of 100 and above are left out. Entries
 * for the driver change and the scheduled vehicle change are then placed at positions 1 and 2.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Dalnolia.Mobile.Triip
{
    public class MotivoParadaService : BaseService, IMotivoParadaService
    {
        public IEnumerable<MotivoParadaWrapper> Get()
        {
            // Enum.GetValues orders values by number, so the list keeps that order. The scheduled
            // vehicle change is filtered out here only so it can be inserted at a fixed position
            // below.
            var listaMotivos = ((CodigoMotivoParada[])Enum.GetValues(typeof(CodigoMotivoParada)))
                                  .Where(w => (int)w < 100 && w != CodigoMotivoParada.TrocaProgramadaVeículo)
                                  .Select(s => new MotivoParadaWrapper()
                                  {
                                      Id = s,
                                      Descricao = GetEnumDescription(s)
                                  })
                                  .ToList();
            // Inserting at index 1 needs at least one reason to pass the filter; otherwise this
            // throws ArgumentOutOfRangeException.
            listaMotivos.Insert(1, new MotivoParadaWrapper()
            {
                Id = CodigoMotivoParada.TrocarMotorista,
                Descricao = GetEnumDescription(CodigoMotivoParada.TrocarMotorista)
            });

            listaMotivos.Insert(2, new MotivoParadaWrapper()
            {
                Id = CodigoMotivoParada.TrocaProgramadaVeículo,
                Descricao = GetEnumDescription(CodigoMotivoParada.TrocaProgramadaVeículo)

            });
            return listaMotivos;
        }

        private string GetEnumDescription(Enum value)
        {
            // Looks up the enum field whose name matches the value and reads its
            // DescriptionAttribute.
            var atributos = (DescriptionAttribute[])value.GetType()
                                                         .GetField(value.ToString())
                                                         .GetCustomAttributes(typeof(DescriptionAttribute), false);

            // Only the first attribute's text is used; an unannotated value falls back to its enum
            // name below.
            if (atributos != null && atributos.Length > 0)
                return atributos[0].Description;

            return value.ToString();
        }
    }
}
