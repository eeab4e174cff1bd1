/*
 * Chooses the data template for chat items. User messages get the "ChatMessage" resource and
 * system messages get "StatusUpdate", both looked up through the container element's resources.
 */
using System.Windows;
using System.Windows.Controls;
using Workpapers.Next.DTOs.Enums;

namespace Workpapers.Next.Views.WorkpaperItem
{
    internal class ChatTemplateSelector : DataTemplateSelector
    {
        public Control Owner { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var frameworkElement = container as FrameworkElement;

            // Anything that is not a MessageDto, a container that is not a FrameworkElement, or an
            // unhandled message type falls through to null, which leaves WPF's default template.
            if (item != null && item is DTOs.MessageDto && frameworkElement != null)
            {
                var message = (DTOs.MessageDto)item;
            
                switch (message.Type)
                {
                    case MessageType.User:
                    {
                        // The "as" cast yields null if the resource exists but is not a
                        // DataTemplate.
                        return frameworkElement.FindResource("ChatMessage") as DataTemplate;
                    }
                    case MessageType.System:
                    {
                        return frameworkElement.FindResource("StatusUpdate") as DataTemplate;
                    }
                }
            }

            return null;
        }
    }
}
