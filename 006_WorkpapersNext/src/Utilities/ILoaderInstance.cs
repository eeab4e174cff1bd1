using System;

namespace Workpapers.Next.Utilities
{
    public interface ILoaderInstance
    {
        /// <summary>
        /// Id tells apart loader instances that may be open at the same time.
        /// </summary>
        Guid Id { get; set; }

        /// <summary>
        /// Shows the Loader form
        /// </summary>
        void Show();


        /// <summary>
        /// Show the loader form in modal mode
        /// </summary>
        void ShowDialog();

        /// <summary>
        /// Close the loader form
        /// </summary>
        void Close();
    }
}
