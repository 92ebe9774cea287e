using System.Text;
using Xamarin.Forms;

namespace Dalnolia.Mobile.Behaviors
{
    /// <summary>
    ///     Formats an Entry's text by a mask as it is typed: each X takes a digit, other characters are put in
    ///     as they stand, and the text is no longer than the mask.
    /// </summary>
    public class EntryMaskBehavior : Behavior<Entry>
    {
        public string Mask { get; set; }

        protected override void OnAttachedTo(Entry entry)
        {
            entry.TextChanged += OnTextChanged;
            base.OnAttachedTo(entry);
        }

        protected override void OnDetachingFrom(Entry entry)
        {
            entry.TextChanged -= OnTextChanged;
            base.OnDetachingFrom(entry);
        }

        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            var entry = (Entry)sender;
            if (string.IsNullOrEmpty(Mask) || string.IsNullOrEmpty(e.NewTextValue))
                return;

            var masked = Apply(e.NewTextValue);
            if (masked != entry.Text)
                entry.Text = masked;
        }

        private string Apply(string text)
        {
            var digits = new StringBuilder();
            foreach (var c in text)
                if (char.IsDigit(c))
                    digits.Append(c);

            var result = new StringBuilder();
            var next = 0;
            foreach (var m in Mask)
            {
                if (next >= digits.Length)
                    break;
                result.Append(m == 'X' ? digits[next++] : m);
            }

            return result.ToString();
        }
    }
}
