/*
 * Copies the vehicle weight as raw bytes with no reordering, reading exactly three.
 */
using System.IO;

namespace Dalnolia.Mobile.Plugin
{
    public class SerializadorPesoVeiculo : SerializadorBase<PesoVeiculo>
    {
        public override void Serialize(Stream stream, PesoVeiculo valor)
        {
            // Writes whatever length Value holds.
            stream.Write(valor.Value, 0, valor.Value.Length);
        }

        public override PesoVeiculo Deserialize(Stream stream)
        {
            var valor = new byte[3];
            stream.Read(valor, 0, valor.Length);
            return new PesoVeiculo(valor);
        }
    }
}
