/*
 * Pairs a byte payload with the Guid of its queued message; the one-argument form makes a new
 * Guid.
 */
using System;
namespace Dalnolia.Mobile.Plugin
{
    public class BinaryDinamicData
	{
		public Guid Id { get; }
		public byte[] Data { get; }
		public BinaryDinamicData(Guid id, byte[] data)
		{
			this.Id = id;
			this.Data = data;
		}

		public BinaryDinamicData(byte[] data) : this(Guid.NewGuid(), data)
		{
		}
	}
}
