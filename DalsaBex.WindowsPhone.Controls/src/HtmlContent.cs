/*
 * Holds parsed HTML as an ordered list of text content pieces.
 */
using System.Collections.Generic;

namespace DalsaBex.WindowsPhone.Controls
{
    internal class HtmlContent
    {
        public List<ITextContent> TextContent { get; set; }
    }
}
