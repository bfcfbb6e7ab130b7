// Replaces Plugin.Clipboard with a clipboard held in this process.
using Plugin.Clipboard.Abstractions;

namespace Plugin.Clipboard.Abstractions
{
    public interface IClipboard
    {
        void SetText(string text);
    }
}

namespace Plugin.Clipboard
{
    public static class CrossClipboard
    {
        public static IClipboard Current { get; } = new ProcessClipboard();

        private class ProcessClipboard : IClipboard
        {
            private volatile string text;

            /// <summary>
            /// This only stores the text, while Plugin.Clipboard hands it to the platform
            /// clipboard.
            /// </summary>
            public void SetText(string text) => this.text = text;
        }
    }
}
