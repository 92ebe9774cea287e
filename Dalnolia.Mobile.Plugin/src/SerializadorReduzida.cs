/*
 * Carries the reduced-gear state as two bytes: whether the feature is handled, then whether the
 * gear is engaged.
 */
using System.IO;

namespace Dalnolia.Mobile.Plugin
{
    public class SerializadorReduzida : SerializadorEnum<Reduzida>
    {
        public override void Serialize(Stream stream, Reduzida valor)
        {
            switch (valor)
            {
                case Reduzida.NaoTrataReduzida:
                    stream.WriteByte(0);
                    stream.WriteByte(1);
                    break;
                case Reduzida.NaoEstaReduzida:
                    stream.WriteByte(1);
                    stream.WriteByte(0);
                    break;
                case Reduzida.EstaReduzida:
                    stream.WriteByte(1);
                    stream.WriteByte(1);
                    break;
                default:
                    // Any other value is written as 0, 0, which reads back as NaoTrataReduzida.
                    stream.WriteByte(0);
                    stream.WriteByte(0);
                    break;
            }
        }

        public override Reduzida Deserialize(Stream stream)
        {
            var booleanReduzida = stream.ReadByte();
            var flagReduzida = stream.ReadByte();

            // A first byte of zero wins whatever the second byte holds.
            if (booleanReduzida == 0)
            {
                return Reduzida.NaoTrataReduzida;
            }
            if ((booleanReduzida == 1) && (flagReduzida == 0))
            {
                return Reduzida.NaoEstaReduzida;
            }
            if ((booleanReduzida == 1) && (flagReduzida == 1))
            {
                return Reduzida.EstaReduzida;
            }

            // Any other pair, including a byte missing at the end of the stream (ReadByte gives
            // -1), lands here.
            return Reduzida.ErroFlagReduzida;
        }
    }
}
