// Stands in for the Android Forms platform's dialogs (alert, action sheet, prompt): what a page asked the user, and the answer.
using System;
using System.Collections.Generic;
using System.Threading;
using Xamarin.Forms;

namespace Dalnolia.Mobile.Headless
{
    public enum AlertKind
    {
        Alert,
        ActionSheet,
        Prompt
    }

    /// <summary>One dialog opened by Page.DisplayAlert, DisplayActionSheet or DisplayPromptAsync.</summary>
    public sealed class AlertInfo
    {
        private readonly Action<object> _complete;
        private int _answered;

        internal AlertInfo(AlertKind kind, Page page, string title, string message, string accept, string cancel,
            string destruction, IReadOnlyList<string> buttons, string placeholder, string initialValue, Action<object> complete)
        {
            Kind = kind;
            Page = page;
            Title = title;
            Message = message;
            Accept = accept;
            Cancel = cancel;
            Destruction = destruction;
            Buttons = buttons;
            Placeholder = placeholder;
            InitialValue = initialValue;
            _complete = complete;
        }

        public AlertKind Kind { get; }
        public Page Page { get; }
        public string Title { get; }
        public string Message { get; }
        public string Accept { get; }
        public string Cancel { get; }
        public string Destruction { get; }

        /// <summary>The buttons as shown: alert [accept, cancel]; action sheet [destruction, buttons..., cancel]; prompt [accept, cancel].</summary>
        public IReadOnlyList<string> Buttons { get; }

        public string Placeholder { get; }
        public string InitialValue { get; }
        public bool IsAnswered => Volatile.Read(ref _answered) == 1;

        /// <summary>The answer given: bool for an alert, the button's text for an action sheet, the text (null = cancel) for a prompt.</summary>
        public object Result { get; private set; }

        /// <summary>
        /// Closes the dialog (once; later calls are ignored). An alert takes true/false or a button's text; an
        /// action sheet the text of the button pressed; a prompt the text typed, or null for cancel.
        /// </summary>
        public void Answer(object answer)
        {
            if (Interlocked.Exchange(ref _answered, 1) == 1)
                return;
            if (Kind == AlertKind.Alert)
                answer = answer is bool b ? b : Accept != null && Equals(answer as string, Accept);
            else
                answer = answer?.ToString();
            Result = answer;
            // The button's click arrives on the UI thread, as on the phone.
            FormsHost.Dispatcher.Post(() => _complete(answer));
        }

        public override string ToString() =>
            $"[{Kind}] {Title}: {Message} ({string.Join(" | ", Buttons)})" + (IsAnswered ? $" -> {Result ?? "null"}" : "");
    }
}
