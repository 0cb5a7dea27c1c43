namespace DalsaBex.WindowsPhone.Controls
{
    /// <summary>
    /// A piece of parsed HTML content: text, a link, an image or a line break.
    /// </summary>
    interface ITextContent
    {
    }
}
