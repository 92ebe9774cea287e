/*
 * Returns the list of stop reasons to choose from.
 */
using System.Collections.Generic;

namespace Dalnolia.Mobile.Triip
{
    public interface IMotivoParadaService
    {
        IEnumerable<MotivoParadaWrapper> Get();
    }
}
