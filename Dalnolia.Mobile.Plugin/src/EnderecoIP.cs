/*
 * Holds an IPv4 address as exactly four bytes, built from separate bytes, a byte array or dotted
 * text, and defaults to 127.0.0.1. Text is validated as a whole by one regex, then split into
 * octets by a second. Equality and hashing both work on the four byte values.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace Dalnolia.Mobile.Plugin
{
	public class EnderecoIP
	{
		#region Constantes

		private const string RegexIP = "^(?:(?:25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)\\.){3}(?:25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)$";
		/// <summary>
		/// Used only after RegexIP has passed, so it yields exactly four digit runs in order.
		/// </summary>
		private const string RegexIPPart = "([0-9]{1,3})";

		#endregion

		#region Campos

		private Byte[] _ip;

		#endregion

		#region Propriedades

		/// <summary>
		/// The setter keeps the given array itself, so later changes the caller makes to that array
		/// show through IP.
		/// </summary>
		public Byte[] IP
		{
			get { return _ip; }
			set 
			{ 
				if (value == null)
				{
					throw new ArgumentNullException("O valor do ip não pode ser nulo");
				}

				if (value.Length != 4)
				{
					throw new ArgumentException("O array de ip deve conter 4 bytes");
				}

				_ip = value;
			}
		}

		#endregion

		#region Construtores

		public EnderecoIP()
		{
			this.IP = new Byte[] { 127, 0, 0, 1 };
		}

		public EnderecoIP(Byte[] ip)
		{
			this.IP = ip;
		}

		public EnderecoIP(Byte b1, Byte b2, Byte b3, Byte b4)
		{
			this.IP = new Byte[] { b1, b2, b3, b4 };
		}

		public EnderecoIP(String ip)
		{
			if (string.IsNullOrEmpty(ip))
			{
				throw new ArgumentNullException("O ip fornecido não pode ser uma string nula ou vazia");
			}

			if (!Regex.IsMatch(ip, RegexIP))
			{
				throw new ArgumentException(string.Format("A string fornecida ({0}) deve ser um ip válido. Ex: 255.128.6.44", ip));
			}

			var matches = Regex.Matches(ip, RegexIPPart);
			this.IP = new Byte[] { 
                Convert.ToByte(matches[0].Value), 
                Convert.ToByte(matches[1].Value), 
                Convert.ToByte(matches[2].Value), 
                Convert.ToByte(matches[3].Value) 
            };
		}

        #endregion

        #region implemetações Object

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (obj is EnderecoIP)
            {
                var comp = (EnderecoIP)obj;
                return this.IP.SequenceEqual(comp.IP);
            }
            return false;
        }

        /// <summary>
        /// Combines the four bytes, matching Equals, so equal addresses hash the same.
        /// </summary>
        public override int GetHashCode()
        {
            return (IP[0] << 24) | (IP[1] << 16) | (IP[2] << 8) | IP[3];
        }

        public override string ToString()
		{
			return string.Format("{0}.{1}.{2}.{3}", IP[0], IP[1], IP[2], IP[3]);
		}

		#endregion
	}
}
