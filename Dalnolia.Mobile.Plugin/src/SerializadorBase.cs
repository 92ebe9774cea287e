/*
 * Base for every serializer here: subclasses implement only the typed pair, and the untyped
 * members forward to it with a cast or boxing, so callers that know only a runtime Type can use
 * them.
 */
using System.IO;

namespace Dalnolia.Mobile.Plugin
{
    public abstract class SerializadorBase<T> :
        ISerializer<T>,
        ISerializer,
        IDeserializer<T>,
        IDeserializer
    {
        public abstract void Serialize(Stream stream, T valor);

        public abstract T Deserialize(Stream stream);

        #region Interface Sem Tipos

        public void SerializeObject(Stream stream, object valor)
        {
            // A value of the wrong type fails here with InvalidCastException.
            Serialize(stream, (T)valor);
        }

        public object DeserializeObject(Stream stream)
        {
            return Deserialize(stream);
        }

        #endregion
    }
}
