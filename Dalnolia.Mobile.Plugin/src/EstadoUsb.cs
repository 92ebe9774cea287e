/*
 * Enumerates USB connection states, with Desconectado as the zero default.
 */
namespace Dalnolia.Mobile.Plugin
{
	public enum EstadoUsb
	{
		Desconectado = 0,
		FileDescriptorNull = 1,
		SemPermissao = 2,
		Conectado = 3
	}
}
