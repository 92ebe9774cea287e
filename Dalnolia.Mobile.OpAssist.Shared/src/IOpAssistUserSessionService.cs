/*
 * Declares the session values the modules read and the calls that change them. No getter has a
 * setter, so every change goes through a Set, Atualizado or Remove method. The Anterior properties
 * keep one earlier driver and vehicle. The session start and end times are not nullable, while the
 * two update dates are.
 */
using System;

namespace Dalnolia.Mobile.OpAssist.Shared
{
    /// <summary>
    /// The assistant's session: server, company, operation, driver, vehicle and device.
    /// </summary>
    public interface IOpAssistUserSessionService
    {
        string AccessToken { get; }

        /// <summary>
        /// "Full" when the AVL unit supplied the server address, otherwise "StandAlone".
        /// </summary>
        string AppType { get; }

        bool AvlConectado { get; }

        string IpPorta { get; }

        string SerialAVL { get; }

        string CnpjEmpresa { get; }

        string IdOperacao { get; }

        string CnpjOperacao { get; }

        string DeviceId { get; }

        bool DeviceVinculadoAVL { get; }

        string TokenPush { get; }

        /// <summary>
        /// OpAssistUserSessionService reads it from VinculacaoAtual, so it has no setter of its
        /// own.
        /// </summary>
        string CodigoSetorMacro { get; }

        MotoristaWrapper Motorista { get; }

        MotoristaWrapper MotoristaAnterior { get; }

        VeiculoWrapper Veiculo { get; }

        VeiculoWrapper VeiculoAnterior { get; }

        /// <summary>
        /// In OpAssistUserSessionService it is null until MotoristaAtualizado or VeiculoAtualizado
        /// is first called.
        /// </summary>
        DateTimeOffset? DataAtualizacaoMotorista { get; }

        DateTimeOffset? DataAtualizacaoVeiculo { get; }

        DateTimeOffset HoraInicioSessao { get; }

        DateTimeOffset HoraFimSessao { get; }

        VinculacaoWrapper VinculacaoAtual { get; }

        void SetAppType(string appType);

        void SetIpPorta(string ipPorta);

        void SetSerialAVL(string serialAvl);

        void SetCnpjEmpresa(string cnpj);

        void SetOperacao(string idOperacao, string cnpj);

        void SetDeviceId(string deviceId);

        void SetDeviceVinculadoAVL(bool vinculado);

        /// <summary>
        /// The previous driver becomes MotoristaAnterior.
        /// </summary>
        void SetMotorista(MotoristaWrapper motorista);

        /// <summary>
        /// The previous vehicle becomes VeiculoAnterior.
        /// </summary>
        void SetVeiculo(VeiculoWrapper veiculo);

        /// <summary>
        /// Takes no argument: OpAssistUserSessionService stamps the current time as
        /// DataAtualizacaoMotorista.
        /// </summary>
        void MotoristaAtualizado();

        void VeiculoAtualizado();

        void SetHoraInicioSessao();

        void SetHoraFimSessao();

        /// <summary>
        /// Stored, but this interface has no getter for it.
        /// </summary>
        void SetKeySessao(string keySessao);

        void SetVinculacaoAtual(VinculacaoWrapper vinculacao);

        void RemoveVinculacaoAtual();
    }
}
