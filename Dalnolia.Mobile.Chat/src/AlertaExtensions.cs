namespace Dalnolia.Mobile.Chat
{
    public static class AlertaExtensions
    {
        /// <summary>
        /// Copies Id, Icone, Descricao and Critico into a new T.
        /// </summary>
        public static T GetAlerta<T>(this IAlerta alerta)
            where T : IAlerta, new()
        {
            return new T()
            {
                Id = alerta.Id,
                Icone = alerta.Icone,
                Descricao = alerta.Descricao,
                Critico = alerta.Critico
            };
        }
    }
}
