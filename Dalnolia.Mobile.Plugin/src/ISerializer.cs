/*
 * Untyped and generic contracts for writing one value to a stream.
 */
using System;
using System.IO;

namespace Dalnolia.Mobile.Plugin
{
	public interface ISerializer
	{
		void SerializeObject(Stream stream, Object valor);
	}
	
	public interface ISerializer<T> : ISerializer
	{
		void Serialize(Stream stream, T valor);
	}
}
