namespace Workpapers.Next.Views
{
    /// <summary>
    /// The small busy window LoaderInstance shows on its own thread while a long action runs.
    /// </summary>
    public partial class Loader
    {
        public Loader()
        {
            InitializeComponent();
        }
    }
}
