/*
 * Registers the model classes below with Realm as default schema types, which Realm configurations
 * without an explicit type list use; Initialize should run before such a Realm is opened.
 */
using System;
using System.Collections.Generic;
using Realms;
using Realms.Schema;
using Dalnolia.Mobile.Triip;


#pragma warning disable 1591


/// <summary>
/// Initializes Realm Schema for Module
/// </summary>
class RealmModuleInitializer
{
    public static void Initialize()
    {
        // Fourteen types are passed; a class left off this list is not added by this call.
        RealmSchema.AddDefaultTypes(new List<Type>
        {
            typeof(LogBilheteEmbarque),
            typeof(LogDetectorParada),
            typeof(LogInicioFimViagemFretamento),
            typeof(LogInicioFimViagemRegular),
            typeof(LogJornadaTrabalhoMotorista),
            typeof(LogVelocidadeTempoLocalizacao),
            typeof(LogViagemEmbarque),
            typeof(Linha),
            typeof(Programacao),
            typeof(Saida),
            typeof(Servico),
            typeof(TipoServico),
            typeof(Bilhete),
            typeof(Embarque),
        });
    }
}
