/*
 * Builds a registry that maps each value type to one SerializadorBase<T>, which serves as both its
 * serializer and its deserializer. Composite serializers are given this factory, which is still
 * being filled while they are constructed. Lookups by Type or by generic argument return the
 * registered instance and throw SerializeException or DeserializeException when the type has no
 * entry.
 */
using Dalnolia.Entidades.AVL.Contratos;
using System;
using System.Collections.Generic;

namespace Dalnolia.Mobile.Plugin
{
	public class SerializersFactory : ISerializersFactory
	{
		private readonly IDictionary<Type, ISerializer> _serializadores;
		private readonly IDictionary<Type, IDeserializer> _deserializadores;

		public SerializersFactory()
		{
			_serializadores = new Dictionary<Type, ISerializer>();
			_deserializadores = new Dictionary<Type, IDeserializer>();
			// Dictionary.Add throws on a repeated type, so each T can appear only once in this
			// list.
			Add(new SerializadorByte());
			Add(new SerializadorInt());
			Add(new SerializadorLong());
			Add(new SerializadorUint());
			Add(new SerializadorUShort());
			Add(new SerializadorString());
			Add(new SerializadorCabecalhoPacote(this));
			Add(new SerializadorDateTime());
			Add(new SerializadorHorimetro());
			Add(new SerializadorPesoVeiculo());
			Add(new SerializadorEnderecoIP());
			Add(new SerializadorPosicaoGPS(this));
			Add(new SerializadorReduzida());
			Add(new SerializadorCoordenada(this));
			Add(new SerializadorStatusAvl(this));
			Add(new SerializadorStatusAvlV2(this));
			Add(new SerializadorTelemetria(this));
			Add(new SerializadorPLED(this));
			Add(new SerializadorLoginMotorista(this));
			Add(new SerializadorRespostaAVL(this));
			Add(new SerializadorRespostaPeriferico(this));
			Add(new SerializadorEnum<EstadoAVL>());
			Add(new SerializadorEnum<EstadoFalha1>());
			Add(new SerializadorEnum<EstadoFalha2>());
			Add(new SerializadorEnum<TipoRespostaAVL>());
			// EstadoFalha3 uses its own serializer rather than SerializadorEnum<EstadoFalha3>.
			Add(new SerializadorEstadoFalha3());
			Add(new SerializadorEnum<IdModulo>());
			Add(new SerializadorEnum<Sensores>());
			Add(new SerializadorEnum<EntidadeDestino>());
			Add(new SerializadorEnum<IdMensagem>());
			Add(new SerializadorTipoTelemetria());
		}
		public ISerializer<T> CreateSerializer<T>()
		{
			return (ISerializer<T>)CreateSerializer(typeof(T));
		}
		public IDeserializer<T> CreateDeserializer<T>()
		{
			return (IDeserializer<T>)CreateDeserializer(typeof(T));
		}

		public ISerializer CreateSerializer(System.Type type)
		{
			// Keys are exact types, so asking for a nullable or derived type finds no entry and
			// throws.
			if (!_serializadores.ContainsKey(type))
			{
				throw new SerializeException($"Serializador não registrado para o tipo: {type.Name}");
			}
			return _serializadores[type];
		}

		public IDeserializer CreateDeserializer(System.Type type)
		{
			if (!_deserializadores.ContainsKey(type))
			{
				throw new DeserializeException($"Deserializador não registrado para o tipo: {type.Name}");
			}
			return _deserializadores[type];
		}
		/// <summary>
		/// Registers one object in both maps, so the serializer and deserializer for T are always
		/// the same instance.
		/// </summary>
		private void Add<T>(SerializadorBase<T> serializador)
		{
			_serializadores.Add(typeof(T), serializador);
			_deserializadores.Add(typeof(T), serializador);
		}
	}
}
