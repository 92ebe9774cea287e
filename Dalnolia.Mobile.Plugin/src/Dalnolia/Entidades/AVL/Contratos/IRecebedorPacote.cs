/*
 * Contract for any receiver that is handed a Pacote through Receber.
 */
using Dalnolia.Mobile.Plugin;

namespace Dalnolia.Entidades.AVL.Contratos
{
	public interface IRecebedorPacote
	{
		void Receber(Pacote pacote);
	}
}
