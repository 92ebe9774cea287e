/*
 * Declares the members of a visibility rule that RegraVisibilidade implements, with a link to one
 * Visibilidade.
 */
namespace Dalnolia.Mobile.Apontamento
{
    public interface IRegraVisibilidade
    {
        string Id { get; set; }

        string PosicaoVisivel { get; set; }

        bool Invisivel { get; set; } 

        string TipoElementoRegra { get; set; }

        Visibilidade Visibilidade { get; set; }
    }
}
