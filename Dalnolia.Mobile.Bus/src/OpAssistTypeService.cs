/*
 * Identifies this app to the shared code as the Bus variant of the operation assistant.
 */
using Dalnolia.Mobile.OpAssist.Shared;

namespace Dalnolia.Mobile.Bus
{
    public class OpAssistTypeService : IOpAssistTypeService
    {
        public OpAssistType OpAssistType => OpAssistType.Bus;
    }
}
