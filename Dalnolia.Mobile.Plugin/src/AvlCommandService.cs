/*
 * Declares the AVL data kinds and a callback that receives each Mensagem tagged with its kind.
 */
using Dalnolia.Entidades.AVL.Contratos;

namespace Dalnolia.Mobile.Plugin
{
	public enum AvlInfoType
	{
		StatusAvlV2,
		Telemetria,
		PLED,
		RespostaAVL
	}

	public interface IAvlCommunication
	{
		void OnDataReceived(Mensagem item, AvlInfoType type);
	}
}
