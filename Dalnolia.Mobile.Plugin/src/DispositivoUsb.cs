/*
 * Plain data holder describing one USB device, with no logic.
 */
namespace Dalnolia.Mobile.Plugin
{
	public class DispositivoUsb
	{
		public string Fabricante { get; set; }
		public string Modelo { get; set; }
		public string Descricao { get; set; }
		public string Versao { get; set; }
		public string Serial { get; set; }
	}
}
