namespace DalsaBex.WindowsPhone.Controls
{
    /// <summary>
    /// Link caption and URL
    /// </summary>
    public class Link
    {
         public string Caption { get; set; }
         public string Url { get; set; }
    }
}
