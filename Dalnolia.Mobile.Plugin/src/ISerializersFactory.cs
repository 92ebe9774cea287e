/*
 * Looks up serializers and deserializers by runtime Type or by generic type argument.
 */
using System;

namespace Dalnolia.Mobile.Plugin
{
	public interface ISerializersFactory
	{		
		ISerializer CreateSerializer(System.Type type);
		ISerializer<T> CreateSerializer<T>();
		IDeserializer CreateDeserializer(System.Type type);
		IDeserializer<T> CreateDeserializer<T>();
	}
}
