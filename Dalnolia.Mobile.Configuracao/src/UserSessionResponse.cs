/*
 * User-session response data; Id is a new read-only GUID for each instance.
 */
using System;

namespace Dalnolia.Mobile.Configuracao
{
    public class UserSessionResponse
    {
        public string Id { get; } = Guid.NewGuid().ToString();

        public string Identificador { get; set; }

        public string Nome { get; set; }

        public string Cpf { get; set; }
    }
}
