/*
 * Converts raw bytes to a Pacote and an addressed Mensagem to bytes.
 */
namespace Dalnolia.Mobile.Plugin
{
	public interface IInterpretationService
	{
		Pacote Deserialize(byte[] data);
		byte[] Serialize(Mensagem message, IdModulo origin, IdModulo destiny);
	}
}
