namespace Dalnolia.Mobile.Chat
{
  /// <summary>
  /// Model que fará a adapação com o list do grupo.
  /// </summary>
  public class GrupoWrapper
  {
    /// <summary>
    /// Id do grupo.
    /// </summary>
    public string Id { get; set; }

    /// <summary>
    /// Descriçao do grupo.
    /// </summary>
    public string Descricao { get; set; }

    /// <summary>
    /// Se possui notificação pendente.
    /// </summary>
    public bool Notificacao { get; set; }
  }
}
