/*
 * Alert contract with a numeric id, an icon string, a description and a critical flag.
 */
namespace Dalnolia.Mobile.Chat
{
    public interface IAlerta
    {
        long Id { get; set; }

        string Icone { get; set; }

        string Descricao { get; set; }

        bool Critico { get; set; }
    }
}
