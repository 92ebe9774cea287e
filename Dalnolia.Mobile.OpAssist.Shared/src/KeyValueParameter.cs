/*
 * Read-only key and value pair set by the constructor, the form LoadLinhasAsync takes.
 */
namespace Dalnolia.Mobile.OpAssist.Shared
{
    public class KeyValueParameter<TKey, TValue>
    {
        public KeyValueParameter(TKey key, TValue value)
        {
            Key = key;
            Value = value;
        }

        public TKey Key { get; }

        public TValue Value { get; }
    }
}
