/// <summary>
/// Registers six Realm object types as default schema types through RealmSchema.AddDefaultTypes, so
/// Initialize has to run before a Realm that relies on the default schema is opened.
/// </summary>
internal class RealmModuleInitializer
{
    public static void Initialize()
    {
        Realms.Schema.RealmSchema.AddDefaultTypes(new[] {
            typeof (Dalnolia.Mobile.Chat.Alerta),
            typeof (Dalnolia.Mobile.Chat.Chat),
            typeof (Dalnolia.Mobile.Chat.ChatInfo),
            typeof (Dalnolia.Mobile.Chat.Mensagem),
            typeof (Dalnolia.Mobile.Chat.Remetente),
            typeof (Dalnolia.Mobile.Chat.RespostaRapida),
        });
    }
}
