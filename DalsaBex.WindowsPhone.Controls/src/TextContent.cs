namespace DalsaBex.WindowsPhone.Controls
{
    /// <summary>
    /// An image
    /// </summary>
    class ImageText : ITextContent
    {
        public string ImageUrl { get; set; }
    }

    /// <summary>
    /// A string of text, usually broken apart from a longer string containing just this one.
    /// </summary>
    class RawText : ITextContent
    {
        public string Text { get; set; }

        public bool IsBold { get; set; }
        public bool IsItalics { get; set; }
        public bool IsUnderlined { get; set; }

        public RawText() : base() { }
        public RawText(string text, bool isBold, bool isItalics, bool isUnderlined)
            : base()
        {
            Text = text;
            IsBold = isBold;
            IsItalics = isItalics;
            IsUnderlined = isUnderlined;
        }
    }

    /// <summary>
    /// A working hyperlink with the same properties as a raw text element.
    /// </summary>
    class LinkText : RawText
    {
        public string LinkUrl { get; set; }
    }

    class LineBreakText : ITextContent
    {

    }
}
