namespace DalsaBex.WindowsPhone.Controls
{
    /// <summary>
    /// The generated half of HtmlTextBlock.xaml, an empty UserControl: there is nothing to load.
    /// </summary>
    public partial class HtmlTextBlock
    {
        private void InitializeComponent()
        {
        }
    }
}
