/*
 * Registers the seven model classes with Realm's default schema. The R0 to R6 aliases only shorten
 * the type list passed in.
 */
using System;

#region Mapped types

using R0 = Dalnolia.Mobile.Apontamento.Apontamento;
using R1 = Dalnolia.Mobile.Apontamento.ArvoreMacro;
using R2 = Dalnolia.Mobile.Apontamento.CampoApontamento;
using R3 = Dalnolia.Mobile.Apontamento.ElementoArvore;
using R4 = Dalnolia.Mobile.Apontamento.RegraVisibilidade;
using R5 = Dalnolia.Mobile.Apontamento.ValorValidoDinamico;
using R6 = Dalnolia.Mobile.Apontamento.Visibilidade;

#endregion

// ReSharper disable RedundantNameQualifier
internal class RealmModuleInitializer
{
    public static void Initialize()
    {
        // Adding or removing a model class means updating both the alias list and this array.
        Realms.Schema.RealmSchema.AddDefaultTypes(new global::System.Type[] { typeof(R0), typeof(R1), typeof(R2), typeof(R3), typeof(R4), typeof(R5), typeof(R6) });
    }
}
// ReSharper restore RedundantNameQualifier
