/*
 * Copies the hour meter as raw bytes with no reordering, reading exactly three.
 */
using System.IO;

namespace Dalnolia.Mobile.Plugin
{
    public class SerializadorHorimetro : SerializadorBase<Horimetro>
    {
        public override void Serialize(Stream stream, Horimetro valor)
        {
            // Writes whatever length Value holds.
            stream.Write(valor.Value, 0, valor.Value.Length);
        }

        public override Horimetro Deserialize(Stream stream)
        {
            var valor = new byte[3];
            stream.Read(valor, 0, valor.Length);
            return new Horimetro(valor);
        }
    }
}
