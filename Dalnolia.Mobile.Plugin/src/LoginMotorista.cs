/*
 * Login message for the AVL that carries the current and previous driver codes, each at most 9
 * characters, with partial telemetry fixed at construction.
 */
using System;
namespace Dalnolia.Mobile.Plugin
{
	public class LoginMotorista : Mensagem
	{
		private String _motoristaAnterior;
		private String _motoristaAtual;

		public const EntidadeDestino Destino = EntidadeDestino.AVL;
		public const IdMensagem MsgId = IdMensagem.LoginRFID;

		public LoginMotorista() : base(EntidadeDestino.AVL, IdMensagem.LoginRFID)
		{
			this.TipoTelemetria = TipoTelemetria.Parcial;
		}

		public TipoTelemetria TipoTelemetria { get; }

		/// <summary>
		/// Counts 1 for a current driver and 2 for a previous one with no current one. Both set
		/// gives 2, only previous gives 2, only current gives 1, and neither gives 0.
		/// </summary>
		public Byte NumeroMotoristas
		{
			get
			{
				Byte numeroMotoristas = 0;

				if (!String.IsNullOrEmpty(MotoristaAnterior))
				{
					numeroMotoristas++;

					if (String.IsNullOrEmpty(MotoristaAtual))
					{
						numeroMotoristas++;
					}
				}

				if (!String.IsNullOrEmpty(MotoristaAtual))
				{
					numeroMotoristas++;
				}

				return numeroMotoristas;
			}
		}

		public String MotoristaAnterior
		{
			get { return _motoristaAnterior; }
			set
			{
				ValidarMotorista(value);
				_motoristaAnterior = value;
			}
		}

		public String MotoristaAtual
		{
			get { return _motoristaAtual; }
			set
			{
				ValidarMotorista(value);
				_motoristaAtual = value;
			}
		}

		/// <summary>
		/// Null and empty pass; only the length is checked.
		/// </summary>
		static void ValidarMotorista(String motorista)
		{
			if (motorista != null && motorista.Length > 9)
			{
				throw new ArgumentException("O motorista nao pode ter mais que 9 caracteres");
			}
		}
	}
}
