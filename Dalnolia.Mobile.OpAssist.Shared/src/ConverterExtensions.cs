/*
 * Copies IMotorista and IVeiculo values into new instances of a chosen implementing type, and
 * parses enum names from strings.
 */
namespace Dalnolia.Mobile.OpAssist.Shared
{
    using System;

    public static class ConverterExtensions
    {
        public static T GetMotorista<T>(this IMotorista motorista)
            where T : IMotorista, new()
        {
            // Only these four interface members are copied, so any other member of T keeps the
            // value its parameterless constructor gave it.
            return new T()
            {

                Cpf = motorista.Cpf,
                Codigo = motorista.Codigo,
                Matricula = motorista.Matricula,
                Nome = motorista.Nome
            };
        }

        public static T GetVeiculo<T>(this IVeiculo veiculo)
            where T : IVeiculo, new()
        {
            return new T()
            {
                Codigo = veiculo.Codigo,
                Identificador = veiculo.Identificador,
                Placa = veiculo.Placa,
                SerialAvl = veiculo.SerialAvl
            };
        }

        public static T ToEnum<T>(this string value)
        {
            // The match ignores case, so "abc" finds a member named Abc. A name not found, a null
            // value or a non-enum T throws instead of returning a default.
            return (T)Enum.Parse(typeof(T), value, true);
        }
    }
}
