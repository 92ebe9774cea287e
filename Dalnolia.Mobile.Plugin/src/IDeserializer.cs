/*
 * Untyped and typed contracts for reading one value from a stream.
 */
using System.IO;

namespace Dalnolia.Mobile.Plugin
{

	public interface IDeserializer
	{
		object DeserializeObject(Stream stream);
	}

	public interface IDeserializer<T> : IDeserializer
	{
		T Deserialize(Stream stream);
	}
}
