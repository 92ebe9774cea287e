/*
 * Contract for session state. IpPorta, CnpjEmpresa, Motorista and Veiculo are read through
 * properties and changed only through Set methods. MotoristaAnterior and VeiculoAnterior are
 * exposed alongside them.
 */
using System;
using Dalnolia.Mobile.OpAssist.Shared;
using Realms;

namespace Dalnolia.Mobile.Configuracao
{
    public interface ISessionService
    {
        SessionState SessionState { get; }
        string IpPorta { get; }
        void SetIpPorta(string value);

        string CnpjEmpresa { get; }
        void SetCnpjEmpresa(string value);

        MotoristaWrapper Motorista { get; }
        void SetMotorista(MotoristaWrapper value, bool saveState = true);
        MotoristaWrapper MotoristaAnterior { get; }
        VeiculoWrapper Veiculo { get; }
        void SetVeiculo(VeiculoWrapper value, bool saveState = true);
        VeiculoWrapper VeiculoAnterior { get; }

        void SetDownloadComplete();
        void SetSessionEnded();
        bool IsAvlConectado { get; }
        DateTimeOffset? DataAtualizacaoVeiculo { get; }
        DateTimeOffset? DataAtualizacaoMotorista { get; }
    }
    
    /// <summary>
    /// Values 0 to 5 follow declaration order, so reordering members changes any numeric value
    /// already stored or compared.
    /// </summary>
    public enum SessionState
    {
        IpPorta,
        CnpjEmpresa,
        ConfigInicial,
        Motorista,
        Veiculo,
        Operacao
    }
}
