/*
 * Data for a user-session request; each instance gets its own read-only GUID Id when it is
 * created.
 */
using System;

namespace Dalnolia.Mobile.Configuracao
{
    public class UserSessionRequest
    {
        public string Id { get; } = Guid.NewGuid().ToString();

        public string MatriculaMotorista { get; set; }

        public int CodigoOperacao { get; set; }

        public string AvlId { get; set; }
        
        public string TabletId { get; set; }
    }
}
